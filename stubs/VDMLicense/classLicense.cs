// Stand-in for the vendor's licence library, which is not part of this repository. It always
// refuses: no licence file is ever accepted and no serial number is ever valid.
using System.IO;

namespace VDMLicense
{
    /// <summary>
    /// Licence check of the VDM, as a stand-in that refuses every device.
    /// </summary>
    public class classLicense
    {
        /// <summary>
        /// Loads the licence file: 1 when it is missing, -1 when it is there, since this stand-in
        /// takes no file as valid.
        /// </summary>
        public int Init(string path)
        {
            return File.Exists(path) ? -1 : 1;
        }

        /// <summary>
        /// Whether the licence covers the camera with this serial number: never.
        /// </summary>
        public bool IsValidSerialNumber(int serialNumber)
        {
            return false;
        }
    }
}
