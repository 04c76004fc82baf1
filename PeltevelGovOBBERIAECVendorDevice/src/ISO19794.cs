/*
 * Builds a binary iris record from one or two raw grayscale images. MakeIrisISO fills a record
 * header, then a subtype header and an image header for each eye. It marshals each header through
 * unmanaged memory into a byte array and concatenates these with the pixel data. The header
 * classes use sequential, one-byte-packed layout, so their marshaled size and field order are the
 * byte layout of the record. Their multi-byte fields use ShortBigEndian and IntBigEndian so values
 * land in big-endian order. Image one is tagged as the left eye and image two as the right; when
 * only one is present it takes the first header slot whichever side it is.
 */
namespace Peltevel.Gov.OBBERIA.EC.VendorDeviceManager
{
    using System;
    using System.Net;
    using System.Runtime.InteropServices;

    public class ISO19794
    {
        /// <summary>
        /// Returns the ISO19794 iris format.
        /// </summary>
        public byte[] MakeIrisISO(PreIrisISO preIris)
        {
            if (preIris.imageData1 != null || (preIris.imageData2 != null))
            {
                // With the packed layouts below these come to 45, 3 and 11 bytes: 4+4 for the two
                // fixed strings plus 37 for the remaining record fields; 1 for the byte-sized
                // subtype plus 2; and 2+1+2+2+4.
                int recordHeaderSize = Marshal.SizeOf(typeof(IirRecordHeader));
                int subtypeHeaderSize = Marshal.SizeOf(typeof(IirSubtypeHeader));
                int imageHeaderSize = Marshal.SizeOf(typeof(IirImageHeader));

                // The second eye uses the same header types, so these sizes always equal the first
                // pair's.
                int subtypeHeader2Size = Marshal.SizeOf(typeof(IirSubtypeHeader));
                int imageHeader2Size = Marshal.SizeOf(typeof(IirImageHeader));

                //Record Header part
                IirRecordHeader iirRecordHeader = new IirRecordHeader();
                // ByValTStr with SizeConst 4 holds three characters plus a terminating null, so
                // both strings fill their slots exactly.
                iirRecordHeader.FormatId = "IIR";
                iirRecordHeader.FormatVersion = "010";
                // For example, one 307200-byte image gives 45 + 3 + 11 + 307200 = 307259, and a
                // second such image adds another 3 + 11 + 307200.
                if (preIris.imageData1 != null && preIris.imageData2 != null)
                {
                    iirRecordHeader.RecordLength = recordHeaderSize
                        + subtypeHeaderSize + imageHeaderSize + preIris.imageData1.Length
                        + subtypeHeader2Size + imageHeader2Size + preIris.imageData2.Length;
                }
                else
                {
                    if (preIris.imageData1 != null)
                        iirRecordHeader.RecordLength = recordHeaderSize
                            + subtypeHeaderSize + imageHeaderSize + preIris.imageData1.Length;
                    else if (preIris.imageData2 != null)
                        iirRecordHeader.RecordLength = recordHeaderSize
                            + subtypeHeaderSize + imageHeaderSize + preIris.imageData2.Length;
                }

                iirRecordHeader.CaptureDeviceId = preIris.CaptureDeviceId;
                // NumEyes is copied from the caller, not derived from which arrays are present.
                iirRecordHeader.NumEyes = preIris.NumEyes;
                // 45 matches the marshaled size of IirRecordHeader computed above, but it is
                // written as a constant, so any change to that class's fields must be mirrored
                // here.
                iirRecordHeader.RecordHeaderLength = 45;
                iirRecordHeader.IrisProperties = 0x15;
                iirRecordHeader.IrisDiameter = 210;
                iirRecordHeader.ImageFormat = 2;
                iirRecordHeader.Width = 640;
                iirRecordHeader.Height = 480;
                iirRecordHeader.IntensityDepth = 8;
                iirRecordHeader.ImageTranform = 0;
                // Only 15 characters fit before the terminator in the 16-byte slot, so longer text
                // is cut off; for an ID of 12 the slot holds "D12".
                iirRecordHeader.UniqueDeviceID = "D" + preIris.UniqueDeviceID.ToString();

                //Subtype Header Part
                IirSubtypeHeader iirSubtypeHeader = new IirSubtypeHeader();
                IirSubtypeHeader iirSubtypeHeader2 = new IirSubtypeHeader();

                //Image Header Part
                IirImageHeader iirImageHeader = new IirImageHeader();
                IirImageHeader iirImageHeader2 = new IirImageHeader();

                // With both images, image one goes to the first header pair as Left and image two
                // to the second pair as Right.
                if (preIris.imageData1 != null && preIris.imageData2 != null)
                {
                    iirSubtypeHeader.Subtype = IrisSubtype.Left;
                    iirSubtypeHeader.NumberOfImages = 1;
                    iirImageHeader.ImageNumber = 1;
                    iirImageHeader.Quality = preIris.img1Quality;
                    iirImageHeader.Rotation = preIris.img1Rotation;
                    iirImageHeader.RotationUncertainty = preIris.img1RotationUncertainty;
                    // ImageLength is a fixed 307200, which is 640 × 480 at 8 bits per pixel, and
                    // is not taken from the supplied array's length.
                    iirImageHeader.ImageLength = 307200;

                    iirSubtypeHeader2.Subtype = IrisSubtype.Right;
                    iirSubtypeHeader2.NumberOfImages = 1;
                    iirImageHeader2.ImageNumber = 1;
                    iirImageHeader2.Quality = preIris.img2Quality;
                    iirImageHeader2.Rotation = preIris.img2Rotation;
                    iirImageHeader2.RotationUncertainty = preIris.img2RotationUncertainty;
                    iirImageHeader2.ImageLength = 307200;
                }
                else if (preIris.imageData1 != null)
                {
                    iirSubtypeHeader.Subtype = IrisSubtype.Left;
                    iirSubtypeHeader.NumberOfImages = 1;
                    iirImageHeader.ImageNumber = 1;
                    iirImageHeader.Quality = preIris.img1Quality;
                    iirImageHeader.Rotation = preIris.img1Rotation;
                    iirImageHeader.RotationUncertainty = preIris.img1RotationUncertainty;
                    iirImageHeader.ImageLength = 307200;
                }
                else if (preIris.imageData2 != null)
                {
                    // A right-eye-only image still uses the first header pair, because the output
                    // then has a single eye block.
                    iirSubtypeHeader.Subtype = IrisSubtype.Right;
                    iirSubtypeHeader.NumberOfImages = 1;
                    iirImageHeader.ImageNumber = 1;
                    iirImageHeader.Quality = preIris.img2Quality;
                    iirImageHeader.Rotation = preIris.img2Rotation;
                    iirImageHeader.RotationUncertainty = preIris.img2RotationUncertainty;
                    iirImageHeader.ImageLength = 307200;
                }

                //Converting strutures to byte array.
                byte[] iirRecordHeaderBuff = new byte[recordHeaderSize];
                byte[] iirSubtypeHeaderBuff = new byte[subtypeHeaderSize];
                byte[] iirImageHeaderBuff = new byte[imageHeaderSize];

                byte[] iirSubtypeHeader2Buff = new byte[subtypeHeader2Size];
                byte[] iirImageHeader2Buff = new byte[imageHeader2Size];

                // Marshaling each header into unmanaged memory and copying it back out applies the
                // packed layout and writes the big-endian fields with their bytes exactly as
                // stored.
                IntPtr ptrrecordHeader = Marshal.AllocHGlobal(recordHeaderSize);
                Marshal.StructureToPtr(iirRecordHeader, ptrrecordHeader, true); // Call marshal.Structureoptr
                Marshal.Copy(ptrrecordHeader, iirRecordHeaderBuff, 0, recordHeaderSize);

                IntPtr ptrsubtypeHeader = Marshal.AllocHGlobal(subtypeHeaderSize);
                Marshal.StructureToPtr(iirSubtypeHeader, ptrsubtypeHeader, true);
                Marshal.Copy(ptrsubtypeHeader, iirSubtypeHeaderBuff, 0, subtypeHeaderSize);

                IntPtr ptrimageHeader = Marshal.AllocHGlobal(imageHeaderSize);
                Marshal.StructureToPtr(iirImageHeader, ptrimageHeader, true);
                Marshal.Copy(ptrimageHeader, iirImageHeaderBuff, 0, imageHeaderSize);

                // imageSize covers one image only; with both present it is image one's length, and
                // the buffer built from it is replaced below.
                int imageSize = 0;
                if (preIris.imageData1 != null)
                    imageSize = preIris.imageData1.Length;
                else if (preIris.imageData2 != null)
                    imageSize = preIris.imageData2.Length;

                // Single-eye layout: record header at offset 0, subtype header at 45, image header
                // at 48, pixels from 59.
                byte[] returnValue = new byte[recordHeaderSize + subtypeHeaderSize + imageHeaderSize + imageSize];
                Buffer.BlockCopy(iirRecordHeaderBuff, 0, returnValue, 0, iirRecordHeaderBuff.Length);
                Buffer.BlockCopy(iirSubtypeHeaderBuff, 0, returnValue, iirRecordHeaderBuff.Length, iirSubtypeHeaderBuff.Length);
                Buffer.BlockCopy(iirImageHeaderBuff, 0, returnValue, iirRecordHeaderBuff.Length + iirSubtypeHeaderBuff.Length, iirImageHeaderBuff.Length);

                if (preIris.imageData1 != null)
                    Buffer.BlockCopy(preIris.imageData1, 0, returnValue, iirRecordHeaderBuff.Length + iirSubtypeHeaderBuff.Length + iirImageHeaderBuff.Length, imageSize);
                else if (preIris.imageData2 != null)
                    Buffer.BlockCopy(preIris.imageData2, 0, returnValue, iirRecordHeaderBuff.Length + iirSubtypeHeaderBuff.Length + iirImageHeaderBuff.Length, imageSize);

                // Rebuilds the whole output at two-eye length, copying the first block again and
                // then appending the second subtype header at 59 + image one's length, the second
                // image header, and image two.
                if (preIris.imageData1 != null && preIris.imageData2 != null)
                {

                    IntPtr ptrsubtypeHeader2 = Marshal.AllocHGlobal(subtypeHeader2Size);
                    Marshal.StructureToPtr(iirSubtypeHeader2, ptrsubtypeHeader2, true);
                    Marshal.Copy(ptrsubtypeHeader2, iirSubtypeHeader2Buff, 0, subtypeHeader2Size);

                    IntPtr ptrimageHeader2 = Marshal.AllocHGlobal(imageHeader2Size);
                    Marshal.StructureToPtr(iirImageHeader2, ptrimageHeader2, true);
                    Marshal.Copy(ptrimageHeader2, iirImageHeader2Buff, 0, imageHeader2Size);

                    returnValue = new byte[recordHeaderSize + subtypeHeaderSize + imageHeaderSize + preIris.imageData1.Length
                        + subtypeHeader2Size + imageHeader2Size + preIris.imageData2.Length];
                    Buffer.BlockCopy(iirRecordHeaderBuff, 0, returnValue, 0, iirRecordHeaderBuff.Length);
                    Buffer.BlockCopy(iirSubtypeHeaderBuff, 0, returnValue, iirRecordHeaderBuff.Length, iirSubtypeHeaderBuff.Length);
                    Buffer.BlockCopy(iirImageHeaderBuff, 0, returnValue, iirRecordHeaderBuff.Length + iirSubtypeHeaderBuff.Length, iirImageHeaderBuff.Length);
                    Buffer.BlockCopy(preIris.imageData1, 0, returnValue, iirRecordHeaderBuff.Length + iirSubtypeHeaderBuff.Length + iirImageHeaderBuff.Length, preIris.imageData1.Length);

                    Buffer.BlockCopy(iirSubtypeHeader2Buff, 0, returnValue, iirRecordHeaderBuff.Length + iirSubtypeHeaderBuff.Length + iirImageHeaderBuff.Length + preIris.imageData1.Length, iirSubtypeHeader2Buff.Length);
                    Buffer.BlockCopy(iirImageHeader2Buff, 0, returnValue, iirRecordHeaderBuff.Length + iirSubtypeHeaderBuff.Length + iirImageHeaderBuff.Length + preIris.imageData1.Length + iirSubtypeHeader2Buff.Length, iirImageHeader2Buff.Length);

                    Buffer.BlockCopy(preIris.imageData2, 0, returnValue, iirRecordHeaderBuff.Length + iirSubtypeHeaderBuff.Length + iirImageHeaderBuff.Length + preIris.imageData1.Length + iirSubtypeHeader2Buff.Length + iirImageHeader2Buff.Length, preIris.imageData2.Length);

                    Marshal.FreeHGlobal(ptrsubtypeHeader2);
                    Marshal.FreeHGlobal(ptrimageHeader2);
                }

                // These three buffers exist on every non-null path, while the second pair is
                // allocated and freed only when both images were given.
                Marshal.FreeHGlobal(ptrrecordHeader);
                Marshal.FreeHGlobal(ptrsubtypeHeader);
                Marshal.FreeHGlobal(ptrimageHeader);

                return returnValue;
            }
            else
            {
                // With neither image present, no record is produced.
                return null;
            }
        }

        /// <summary>
        /// Holds a short already in network (big-endian) byte order, so marshaling copies its bytes
        /// in that order. The implicit conversions swap on the way in and back out, which lets
        /// fields be assigned and read as plain shorts. On a little-endian host 0x0102 is stored as
        /// 0x0201.
        /// </summary>
        public struct ShortBigEndian
        {
            short val;

            public ShortBigEndian(short value)
            {
                val = IPAddress.HostToNetworkOrder(value);
            }

            public static implicit operator short(ShortBigEndian value)
            {
                return IPAddress.NetworkToHostOrder(value.val);
            }

            public static implicit operator ShortBigEndian(short value)
            {
                return new ShortBigEndian(value);
            }
        }

        /// <summary>
        /// Uses the same scheme for 32-bit values; 307200 (0x0004B000) is stored so that its bytes
        /// marshal as 00 04 B0 00.
        /// </summary>
        public struct IntBigEndian
        {
            int val;

            public IntBigEndian(int value)
            {
                val = IPAddress.HostToNetworkOrder(value);
            }

            public static implicit operator int (IntBigEndian value)
            {
                return IPAddress.NetworkToHostOrder(value.val);
            }

            public static implicit operator IntBigEndian(int value)
            {
                return new IntBigEndian(value);
            }
        }

        /// <summary>
        /// As the base of a sequential class, these fields marshal before the derived class's
        /// fields and form the record's 8 leading bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)] // Do not to change any thing in this.
        public class RecordHeader
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
            public String FormatId;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
            public String FormatVersion;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)] // Do not to change any thing in this.
        public class IirRecordHeader : RecordHeader
        {
            /// <summary>
            /// Total output length including this header, filled from the size sum in MakeIrisISO.
            /// </summary>
            public IntBigEndian RecordLength;

            public ShortBigEndian CaptureDeviceId;

            public byte NumEyes;

            public ShortBigEndian RecordHeaderLength;

            public ShortBigEndian IrisProperties;

            public ShortBigEndian IrisDiameter;

            public ShortBigEndian ImageFormat;

            public ShortBigEndian Width;

            public ShortBigEndian Height;

            public byte IntensityDepth;

            public byte ImageTranform;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public String UniqueDeviceID;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)] // Do not to change any thing in this.
        public class IirSubtypeHeader
        {
            /// <summary>
            /// IrisSubtype's byte base type makes this field one byte in the packed layout.
            /// </summary>
            public IrisSubtype Subtype;

            public ShortBigEndian NumberOfImages;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)] // Do not to change any thing in this.
        public class IirImageHeader
        {
            public ShortBigEndian ImageNumber;

            public byte Quality;

            public ShortBigEndian Rotation;

            public ShortBigEndian RotationUncertainty;

            public IntBigEndian ImageLength;
        }

        /// <summary>
        /// MakeIrisISO assigns Left to image one and Right to image two and never assigns
        /// Undefined.
        /// </summary>
        public enum IrisSubtype : byte
        {
            Undefined = 0,
            Right = 1,
            Left = 2
        }
    }
}
