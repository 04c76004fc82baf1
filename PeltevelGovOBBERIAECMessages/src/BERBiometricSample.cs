/// <summary>
/// Holds the serializable biometric data that is transmitted from the 
/// device process to the client process.
/// Important: This is only used for serialization to BER. Please check 
/// <see cref="http://www.itu.int/ITU-T/asn1/gs/coding.html">ENCODING: ASN.1/BER/CER/DER :: CODING RULES IN ASN.1</see>
/// </summary>
namespace Peltevel.Gov.OBBERIA.EC.Messages
{
    /// <summary>
    /// This holds the content of the biometric sample.
    /// It contains the sample data (image content or template bytes) and the format.
    /// </summary>
    public sealed class BERBiometricSample
    {
        /// <summary>
        /// The type of format converted to binary.
        /// </summary>
        public string Format { get; set; }

        /// <summary>
        /// Carried as an octet string in BER, paired with Format; both must be set before
        /// BERResponse.Serialize.
        /// </summary>
        public byte[] Data { get; set; }
    }
}
