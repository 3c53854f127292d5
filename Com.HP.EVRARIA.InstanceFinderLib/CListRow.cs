using System;

namespace Com.HP.EVRARIA.InstanceFinderLib
{
    /// <summary>
    /// One picker row: friendly name, model and connection type. Equals and GetHashCode compare all
    /// three fields.
    /// </summary>
    public class CListRow
    {
        private string _friendlyName;
        private string _modelName;
        private bool   _isNetworked;

        /// <summary>
        /// Constructor
        /// </summary>   
        public CListRow()
        {
            _friendlyName = "";
            _modelName = "";
            _isNetworked = false;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name"></param>
        /// <param name="model"></param>
        /// <param name="networkConnection"></param>
        public CListRow(string name, string model, bool networkConnection)
        {
            _friendlyName = name;
            _modelName = model;
            _isNetworked = networkConnection;
        }

        /// <summary>
        /// retrieve Friendly Name
        /// </summary>
        /// <returns></returns>
        public string getFriendlyName()
        {
            return _friendlyName;
        }

        /// <summary>
        /// retrieve Model Name
        /// </summary>
        /// <returns></returns>
        public string getModelName()
        {
            return _modelName;
        }

        /// <summary>
        /// retrieve (network or usb) connection
        /// </summary>
        /// <returns></returns>
        public bool IsNetworked()
        {
            return _isNetworked;
        }

        /// <summary>
        ///  ToString returns a string representing model name, friendly name and connection type.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Shows as "Model:Name:Network", or "USB" for any device that is not networked.
            string text = _modelName + ":" + _friendlyName + ":" + (_isNetworked ? "Network" : "USB"); 
            return text;
        }

        /// <summary>
        ///  Override Object.Equals method 
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (obj != null)
            {
                // The types must be exactly equal, so a subclass instance never equals a base
                // CListRow.
                if (obj.GetType() == this.GetType())
                {
                    CListRow test = (CListRow)obj;
                    if ((test != null) && (test.getFriendlyName() == _friendlyName) && (test.getModelName() == _modelName) && (test.IsNetworked() == _isNetworked))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Override Object.GetHashCode method
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // A null name hashes as an empty one, for example in a row made by DeviceList created
            // by friendly name, where the model is null.
            return ((_friendlyName ?? "").GetHashCode() << 5 ^ (_modelName ?? "").GetHashCode()) <<5 ^ _isNetworked.GetHashCode();
        }
    }
}
