/*
 * Names the kinds of event that the native RpcClient callbacks report.
 */
namespace MouseCrossingUI.Models
{
    /// <summary>
    /// Event type passed to the RpcClient callbacks.
    /// </summary>
    public enum CrossAppEvent
    {
        /// <summary>
        /// Without explicit values the members are numbered from 0 in declaration order, so
        /// inserting or reordering one shifts every later number.
        /// </summary>
        TPCrossOperatorPlugCallback,
        TPCrossOperatorUnplugCallback,
        TPCrossQuitCallback,
        TPSynergyStatusSwitchCallback,
        TPCrossOutCallback,
        TPCrossOnCallback,
        TPCrossInCallback,
        TPCrossHostUpdateCallback,
        TPCrossHostSyncCallback,
        TPCrossLayoutSyncCallback,
        TPCrossSuccessCallback,
        TPCrossEnableCallback,
        TPCrossOperatorCallback,
        TPDpiStatusCallback,
        TPDpiValueCallback,
        TPDpiServerreconnectCallback
    }
}
