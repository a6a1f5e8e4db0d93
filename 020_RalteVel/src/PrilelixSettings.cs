/*
 * Exposes to COM a settings object that keeps a string handed over by the calling application, and
 * an interface declaring GPS operations: opening a window, reading position and rectangle
 * coordinates, and returning GUID lists.
 */
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace RalteVel
{
    [GuidAttribute("47f51eb5-cc45-40cd-8d01-32e9a550530a")]
    [ComVisible(true)]
    [PermissionSetAttribute(SecurityAction.Demand, Name = "FullTrust")]
    
    public class PrilelixSettings
    {
        private string m_address              = null;
        private string m_JSONBlob         = null;

        public PrilelixSettings()                   {}
        public PrilelixSettings(string addr)        { m_address = addr; }
        public string JSONBlob
        {
            get { return m_JSONBlob; }
            set { m_JSONBlob = value; }
        }

        /// <summary>
        /// Stores the text unchanged, with no JSON parsing or checks, so null or malformed input is
        /// kept as given.
        /// </summary>
        public void LoadFromString(string strFromApp)
        {
            JSONBlob = strFromApp;
        }
    }


    [GuidAttribute("C58E1730-C0F4-47CC-B7A3-36DF2A8F2277")]
    [ComVisible(true)]
    public interface IPrilelixGPSInterface
    {
        bool OpenGPSWindow(string strCommandLineArgs);

        double GetGpsLong();
        double GetGpsLat();
        double GetRecLat1();
        double GetRecLat2();
        double GetRecLng1();
        double GetRecLng2();
        string[] GetArrayOfGuids();
        string[] GetGuidsToRemove();

        void   GetGeoCoordinate();
        string ReturnLatitude();
        string ReturnLongitude();
        string GetStatus();
    }
}
