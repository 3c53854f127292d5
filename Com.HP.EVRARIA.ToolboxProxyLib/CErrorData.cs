/*
 * Plain mutable holder for an error's code, URI, file name and displayed flag.
 */
namespace Com.HP.EVRARIA.ToolboxProxyLib
{
    public class CErrorData
    {
        public int errCode;
        public string errUri;
        public string errFilename;
        public bool errDisplayed;

        public CErrorData()
        {
        }
    }
}
