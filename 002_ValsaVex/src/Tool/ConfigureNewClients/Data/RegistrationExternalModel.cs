namespace ValsaVex.Tool.ConfigureNewClients.Data
{
    public class RegistrationExternalModel
    {
        public string CompanyName { get; set; }
        public string ShortCompanyName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string ContactEmail { get; set; }
        public string PlanTypeSelected { get; set; }
        public string PayrollType { get; set; }
        public string Password { get; set; }
        public int NumberOfLocation { get; set; }
        public string SpecialNotes { get; set; }
        public bool PrivacyAccepted { get; set; }
        public string BranchName { get; set; }
        public string AccessToken { get; set; }
        public string ValidationKey { get; set; }
        public string AppURL { get; set; }
        public string RegType { get; set; }

    }
}
