/*
 * Three plain data holders: EFTPOS device registration keyed by branch code, till and payment type
 * with host and user; the matching deregistration without a host; and an id paired with a host
 * name.
 */
namespace ValsaVex.Connex.Data
{
    public class EftposDeviceRegistrationInfo
    {
        public string BranchCode { get; set; }
        public short TillId { get; set; }
        public int PaymentTypeId { get; set; }
        public string AssignedHostName { get; set; }
        public string UserId { get; set; }
    }

    public class EftposDeviceDeRegistrationInfo
    {
        public string BranchCode { get; set; }
        public short TillId { get; set; }
        public int PaymentTypeId { get; set; }
        public string UserId { get; set; }
    }

    public class HostName
    {
        public int Id { get; set; }

        public string AssignedHostName { get; set; }
    }
}
