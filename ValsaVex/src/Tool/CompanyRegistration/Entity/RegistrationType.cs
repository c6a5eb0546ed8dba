namespace ValsaVex.Tool.CompanyRegistration.Entity
{
    /// <summary>
    /// The product a company signs up for. The web forms name the apps TimesheetApp and BoticaSalesApp;
    /// they are the same registrations as Timesheet and iOSSalesApp, which client set-up compares with.
    /// </summary>
    public enum RegistrationType
    {
        Timesheet,
        iOSSalesApp,
        POS,
        WebApp,
        TimeTracker,
        TimesheetApp = Timesheet,
        BoticaSalesApp = iOSSalesApp
    }
}
