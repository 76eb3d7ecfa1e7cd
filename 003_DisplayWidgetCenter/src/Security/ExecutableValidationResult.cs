namespace DisplayWidgetCenter.Security
{
    /// <summary>
    /// Outcome of ExecutableCertificateValidator. Callers test the passing result under three
    /// names (Success, Valid, Trusted); they are one value.
    /// </summary>
    public enum ExecutableValidationResult
    {
        Success = 0,
        Valid = Success,
        Trusted = Success,
        FileNotFound,
        SignatureNotFound,
        SignatureNotTrusted,
        ThumbprintNotAuthorized,
    }
}
