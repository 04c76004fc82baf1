using System;

namespace Peltevel.Gov.OBBERIA.EC.VendorDeviceManager
{
    /// <summary>
    /// Base for record header info. Numeric fields start at a sentinel rather than zero, so an
    /// unset length is distinguishable from a real zero.
    /// </summary>
    public class ISOInfo
    {
        /// <summary>
        /// Format Identifier
        /// </summary>
        public string FormatId
        {
            get;
            set;
        }

        /// <summary>
        /// Format Version
        /// </summary>
        public string FormatVersion
        {
            get;
            set;
        }

        /// <summary>
        /// Record Length
        /// </summary>
        public int RecordLength
        {
            get;
            set;
        }


        /// <summary>
        /// Constructor
        /// </summary>
        public ISOInfo()
        {
            FormatId = string.Empty;
            FormatVersion = string.Empty;
            // Int32.MinValue marks the length as not set; any parsed length will be non-negative.
            RecordLength = Int32.MinValue;
        }
    }
}
