namespace Ixvovia.License
{
    /// <summary>
    /// Give info about the license register in an object
    /// </summary>
    public enum eLicenseStatus
    {
        /// <summary>
        /// License trial is not expired
        /// </summary>
        LICENSE_TRIAL_OK,

        /// <summary>
        /// License trial is expired
        /// </summary>
        LICENSE_TRIAL_EXPIRED,

        /// <summary>
        /// License is OK
        /// </summary>
        LICENSE_OK,

        /// <summary>
        /// License is KO (wrong license)
        /// </summary>
        LICENSE_KO,

        /// <summary>
        /// Hardware adress is KO (required hardware unavaible)
        /// </summary>
        LICENSE_HDW_ID_KO
    };
}
