namespace ObfuscationSupport
{
    using System;

    /// <summary>
    /// Marker attribute written from its callers: carries the three flags they set, on any target.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
    internal sealed class Exclusion : Attribute
    {
        public bool Exclude { get; set; }
        public bool ApplyToMembers { get; set; }
        public bool StripAfterObfuscation { get; set; }
    }
}
