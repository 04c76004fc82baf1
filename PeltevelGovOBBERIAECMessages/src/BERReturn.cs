/*
 * Holds a return value code paired with a failure reason code.
 */
namespace Peltevel.Gov.OBBERIA.EC.Messages
{
    public sealed class BERReturn
    {
        public ReturnValueCode ReturnValue { get; set; }
        public FailureReasonCode FailureReason { get; set; }
    }
}
