using System;
using System.DirectoryServices.Protocols;
using System.Xml.Serialization;

namespace Peltevel.Gov.OBBERIA.EC.Messages
{
    /// <summary>
    /// This class is designed to carry the serializable data across processes.
    /// Important: This is only used for serialization to BER. Please check 
    /// <see cref="http://www.itu.int/ITU-T/asn1/gs/coding.html">ENCODING: ASN.1/BER/CER/DER :: CODING RULES IN ASN.1</see>
    /// </summary>
    public sealed class BERResponse
    {
        /// <summary>
        /// Identifies the type of message. Used to identify the message that has been serialized.
        /// </summary>
        /// <remarks>
        /// This is one of the response types.
        /// Refer to MessageHandler class.
        /// </remarks>
        public BERMessageType MessageType { get; set; }

        /// <summary>
        /// Used to correlate the request and response. This is set from the request.
        /// </summary>
        public string RequestId { get; set; }

        /// <summary>
        /// Device operation status and reason for status. The operation status is used
        /// to indicate whether the message request was processed successfully. If there
        /// was a failure, then the reason for failure is provided here.
        /// </summary>
        public BERReturn Return { get; set; }

        public BERBiometricSample BiometricSample { get; set; }

        public BERResponse()
        {
            // Defaults to Response; Deserialize overwrites it with the decoded value.
            this.MessageType = BERMessageType.Response;
        }

        /// <summary>
        /// Serializes this object into a byte array using ASN.1 BER for transmission on the wire.
        /// </summary>
        /// <returns>Byte array representing the final format</returns>
        public byte[] Serialize()
        {
            // The array order must match the format string: int type, request ID string, a nested
            // pair of return value and failure reason ints, then a nested format string and
            // octet-string data. Return and BiometricSample must be set, or building this array
            // throws NullReferenceException.
            object[] objBERResponse = { (int)MessageType, RequestId, (int)Return.ReturnValue, (int)(Return.FailureReason), BiometricSample.Format, BiometricSample.Data };
            return BerConverter.Encode("{is{ii}{so}}", objBERResponse);
        }

        /// <summary>
        /// Deserializes the data in ASN.1 BER format and populates the object
        /// </summary>
        /// <returns>True on success otherwise false</returns>
        public bool Deserialize(byte[] encodedData)
        {
            try
            {
                // The decode format mirrors the encode layout, with 'a' reading the strings back
                // and 'O' returning the data as byte[]. Changing one format without the other
                // breaks round-tripping.
                object[] objBERResponse = BerConverter.Decode("{ia{ii}{aO}}", encodedData);
                MessageType = (BERMessageType)objBERResponse[0];
                RequestId = (string)objBERResponse[1];
                Return = new BERReturn();
                Return.ReturnValue = (ReturnValueCode)objBERResponse[2];
                Return.FailureReason = (FailureReasonCode)objBERResponse[3];
                BiometricSample = new BERBiometricSample();
                BiometricSample.Format = (string)objBERResponse[4];
                BiometricSample.Data = (byte[])objBERResponse[5];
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
            // Only null, argument and BER conversion errors end here as false. Other exceptions,
            // such as a failed cast of a decoded element, still reach the caller.
            return false;
        }
    }
}
