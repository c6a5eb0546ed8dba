namespace ValsaVex.Security
{
    /// <summary>
    /// A password rule such as PasswordRuleSet.HasMinimumLength: 0 when the password fails it, otherwise its weight.
    /// </summary>
    public delegate int PasswordRule(string password);
}
