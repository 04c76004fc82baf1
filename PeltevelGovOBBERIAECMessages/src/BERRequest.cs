using System;
using System.DirectoryServices.Protocols;

namespace Peltevel.Gov.OBBERIA.EC.Messages
{
    /// <summary>
    /// This class is designed to carry a request for a video frame or a sample across processes.
    /// Important: This is only used for serialization to BER. Please check 
    /// <see cref="http://www.itu.int/ITU-T/asn1/gs/coding.html">ENCODING: ASN.1/BER/CER/DER :: CODING RULES IN ASN.1</see>
    /// </summary>
    public sealed class BERRequest
    {
        /// <summary>
        /// Identifies the type of message. Used to identify the message that has been serialized.
        /// </summary>
        public BERMessageType MessageType { get; set; }

        /// <summary>
        /// Used to correlate the request and response. The response carries it back.
        /// </summary>
        public string RequestId { get; set; }

        /// <summary>
        /// What is asked for: a video frame or the sample.
        /// </summary>
        public BERRequestCode RequestCode { get; set; }

        public BERRequest()
        {
            // Defaults to Request; Deserialize overwrites it with the decoded value.
            this.MessageType = BERMessageType.Request;
        }

        /// <summary>
        /// Serializes this object into a byte array using ASN.1 BER for transmission on the wire.
        /// </summary>
        /// <returns>Byte array representing the final format</returns>
        public byte[] Serialize()
        {
            // The array order must match the format string: int type, request ID string, int code.
            object[] objBERRequest = { (int)MessageType, RequestId, (int)RequestCode };
            return BerConverter.Encode("{isi}", objBERRequest);
        }

        /// <summary>
        /// Deserializes the data in ASN.1 BER format and populates the object
        /// </summary>
        /// <returns>True on success otherwise false</returns>
        public bool Deserialize(byte[] encodedData)
        {
            try
            {
                // The decode format mirrors the encode layout, with 'a' reading the string back.
                object[] objBERRequest = BerConverter.Decode("{iai}", encodedData);
                MessageType = (BERMessageType)objBERRequest[0];
                RequestId = (string)objBERRequest[1];
                RequestCode = (BERRequestCode)objBERRequest[2];
                return true;
            }
            catch (ArgumentNullException)
            {
            }
            catch (ArgumentException)
            {
            }
            catch (BerConversionException)
            {
            }
            return false;
        }
    }
}
