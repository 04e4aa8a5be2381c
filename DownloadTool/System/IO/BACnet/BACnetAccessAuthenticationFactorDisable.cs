/*
 * Declares three enumerations of BACnet access-control states for credentials and authentication
 * factors. No member has an explicit value, so each one takes its zero-based position.
 */
namespace System.IO.BACnet
{
    /// <summary>
    /// BACnetAccessAuthenticationFactorDisable
    /// </summary>
    public enum BACnetAccessAuthenticationFactorDisable
    {
        NONE, DISABLED, DISABLED_LOST, DISABLED_STOLEN, DISABLED_DAMAGED, DISABLED_DESTROYED
    }
    /// <summary>
    /// BACnetAccessCredentialDisable
    /// </summary>
    public enum BACnetAccessCredentialDisable
    {
        NONE, DISABLE, DISABLE_MANUAL, DISABLE_LOCKOUT
    }
    /// <summary>
    /// BACnetAccessCredentialDisableReason
    /// </summary>
    public enum BACnetAccessCredentialDisableReason
    {
        /// <summary>
        /// DISABLED is 0 and DISABLED_MANUAL is 9, so inserting a member shifts every later value.
        /// </summary>
        DISABLED,
        DISABLED_NEEDS_PROVISIONING,
        DISABLED_UNASSIGNED,
        DISABLED_NOT_YET_ACTIVE,
        DISABLED_EXPIRED,
        DISABLED_LOCKOUT,
        DISABLED_MAX_DAYS,
        DISABLED_MAX_USES,
        DISABLED_INACTIVITY,
        DISABLED_MANUAL
    };
}
