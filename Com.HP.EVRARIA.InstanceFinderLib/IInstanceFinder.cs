using System.Collections.Generic;

namespace Com.HP.EVRARIA.InstanceFinderLib
{
    /// <summary>
    /// IInstanceFinder interface which must be implemented by GUI and console objects
    /// </summary>
    public interface IInstanceFinder
    {
        /// <summary>
        /// get/set Display List
        /// </summary>
        List<CListRow> _displayList
        {
            // The front end exposes the rows built by DeviceList.CreateDisplayList.
            get;
            set;
        }
       
        /// <summary>
        /// get/set selection
        /// </summary>
        string _selection
        {
            // Holds the choice made from the display list.
            get;
            set;
        }
    }


    /// <summary>
    /// IInstanceFinderConsole interface which must be implemented by console objects
    /// </summary>
    public interface IInstanceFinderConsole
    {
       
        /// <summary>
        /// Console front ends select a row by its number in the list.
        /// </summary>
        void SelectItem(int itemNumber);
        void SetDialogResult(int val);
    }
}
