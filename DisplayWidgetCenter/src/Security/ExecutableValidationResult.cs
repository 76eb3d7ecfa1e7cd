namespace DisplayWidgetCenter.Security
{
    /// <summary>
    /// Outcome of ExecutableCertificateValidator; Success is the passing result.
    /// </summary>
    public enum ExecutableValidationResult
    {
        Success = 0,
        FileNotFound,
        SignatureNotFound,
        SignatureNotTrusted,
        ThumbprintNotAuthorized,
    }
}
