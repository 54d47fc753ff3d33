/*
 * Request naming a product and machine, on top of base fields.
 */
namespace WelmeLio.Internal.Descriptor.API.Model.OnlineV1
{
    public class EvaluationCheckRequest : BaseRequest
    {
        public string ProductCode;
        public string MachineID;
    }
}
