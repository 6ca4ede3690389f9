/*
 * Guards calls into the native crossing service. Each overload asks LoadDll.RpcGetServiceStatus
 * once whether the service reports the ready code, and only then invokes the passed delegate with
 * the supplied arguments. If the service is not ready, the calling thread sleeps for
 * CHECK_SERVICE_INTERVAL and the delegate is skipped. Overloads that return a value then give a
 * fallback: 0 for uint and int, false for bool, and null for object and string. The overloads keep
 * no shared state and differ only in the shape of the delegate they forward.
 */
using MouseCrossingUI.Utils;
using System;

namespace MouseCrossingUI.Service
{
    public static class CrossingServiceHelper
    {
        /// <summary>
        /// Number of status checks per call. At 1 the loop body runs once, so the sleep comes after
        /// the only check instead of between retries; raising it turns each overload into a polling
        /// wait of up to this many intervals.
        /// </summary>
        private const int RETRY_MAX_COUNT = 1;

        /// <summary>
        /// Status code from RpcGetServiceStatus that counts as ready; any other value means the
        /// delegate is not run on that pass.
        /// </summary>
        private const uint SERVICE_READY = 2;

        /// <summary>
        /// Forwards a device id, a case id and three position indices unchanged; the layout view
        /// model passes LoadDll.RpcSetLayoutInfo here from its layout timer.
        /// </summary>
        public static void WhenServiceReadyRunNoRet(Action<uint, byte, byte, byte, byte> action, uint deviceId, byte caseId, byte pos1Index,
            byte pos2Index, byte pos3Index)
        {
            for (int idx = 0; idx < RETRY_MAX_COUNT; idx++)
            {
                // The status is read fresh on every pass, so a service that becomes ready between
                // passes is picked up.
                if (LoadDll.RpcGetServiceStatus() == SERVICE_READY)
                {
                    action(deviceId, caseId, pos1Index, pos2Index, pos3Index);
                    // Leaving the loop right after the call makes the action run at most once,
                    // even if RETRY_MAX_COUNT is raised.
                    break;
                }

                // Reached only when the service is not ready; with one allowed check, the method
                // returns after this sleep without running the action.
                System.Threading.Thread.Sleep(ConstantParam.CHECK_SERVICE_INTERVAL);
            }
        }

        /// <summary>
        /// The parameterless form runs any no-argument action; LayoutCanvasViewModel.Loaded uses it
        /// to run RequestData.
        /// </summary>
        public static void WhenServiceReadyRunNoRet(Action action)
        {
            for (int idx = 0; idx < RETRY_MAX_COUNT; idx++)
            {
                if (LoadDll.RpcGetServiceStatus() == SERVICE_READY)
                {
                    action();
                    break;
                }

                System.Threading.Thread.Sleep(ConstantParam.CHECK_SERVICE_INTERVAL);
            }
        }

        public static void WhenServiceReadyRunNoRet(Action<uint , int> action, uint deviceId, int value)
        {
            for (int idx = 0; idx < RETRY_MAX_COUNT; idx++)
            {
                if (LoadDll.RpcGetServiceStatus() == SERVICE_READY)
                {
                    action(deviceId,value);
                    break;
                }

                System.Threading.Thread.Sleep(ConstantParam.CHECK_SERVICE_INTERVAL);
            }
        }

        public static void WhenServiceReadyRunNoRet(Action<uint, bool> action, uint deviceId, bool value)
        {
            for (int idx = 0; idx < RETRY_MAX_COUNT; idx++)
            {
                if (LoadDll.RpcGetServiceStatus() == SERVICE_READY)
                {
                    action(deviceId, value);
                    break;
                }

                System.Threading.Thread.Sleep(ConstantParam.CHECK_SERVICE_INTERVAL);
            }
        }

        public static void WhenServiceReadyRunNoRet(Action<uint> action, uint deviceId)
        {
            for (int idx = 0; idx < RETRY_MAX_COUNT; idx++)
            {
                if (LoadDll.RpcGetServiceStatus() == SERVICE_READY)
                {
                    action(deviceId);
                    break;
                }

                System.Threading.Thread.Sleep(ConstantParam.CHECK_SERVICE_INTERVAL);
            }
        }

        /// <summary>
        /// A skipped call returns 0, so a caller cannot tell it apart from a function that really
        /// returned 0.
        /// </summary>
        public static uint WhenServiceReadyRunUint(Func<uint> action)
        {
            for (int idx = 0; idx < RETRY_MAX_COUNT; idx++)
            {
                if (LoadDll.RpcGetServiceStatus() == SERVICE_READY)
                {
                    return action();
                }

                System.Threading.Thread.Sleep(ConstantParam.CHECK_SERVICE_INTERVAL);
            }

            return 0;
        }

        /// <summary>
        /// A skipped call returns false, the same value a function that ran could return.
        /// </summary>
        public static bool WhenServiceReadyRunBool(Func<bool> action)
        {
            for (int idx = 0; idx < RETRY_MAX_COUNT; idx++)
            {
                if (LoadDll.RpcGetServiceStatus() == SERVICE_READY)
                {
                    return action();
                }

                System.Threading.Thread.Sleep(ConstantParam.CHECK_SERVICE_INTERVAL);
            }

            return false;
        }

        /// <summary>
        /// Returns null when the service is not ready, which callers must handle before using the
        /// result.
        /// </summary>
        public static object WhenServiceReadyRunObject(Func<object> fun)
        {
            for (int idx = 0; idx < RETRY_MAX_COUNT; idx++)
            {
                if (LoadDll.RpcGetServiceStatus() == SERVICE_READY)
                {
                    return fun();
                }

                System.Threading.Thread.Sleep(ConstantParam.CHECK_SERVICE_INTERVAL);
            }

            return null;
        }

        public static bool WhenServiceReadyRunBool(Func<uint, bool> fun, uint deviceId)
        {
            for (int idx = 0; idx < RETRY_MAX_COUNT; idx++)
            {
                if (LoadDll.RpcGetServiceStatus() == SERVICE_READY)
                {
                    return fun(deviceId);
                }

                System.Threading.Thread.Sleep(ConstantParam.CHECK_SERVICE_INTERVAL);
            }

            return false;
        }

        /// <summary>
        /// LayoutCanvasViewModel.Delete calls this form with LoadDll.RpcRemoveHost and does not use
        /// the returned bool.
        /// </summary>
        public static bool WhenServiceReadyRun(Func<uint, byte, bool> fun, uint deviceId, byte index)
        {
            for (int idx = 0; idx < RETRY_MAX_COUNT; idx++)
            {
                if (LoadDll.RpcGetServiceStatus() == SERVICE_READY)
                {
                    return fun(deviceId, index);
                }

                System.Threading.Thread.Sleep(ConstantParam.CHECK_SERVICE_INTERVAL);
            }

            return false;
        }

        public static bool WhenServiceReadyRun(Func<uint, bool, bool> fun, uint deviceId, bool tag)
        {
            for (int idx = 0; idx < RETRY_MAX_COUNT; idx++)
            {
                if (LoadDll.RpcGetServiceStatus() == SERVICE_READY)
                {
                    return fun(deviceId, tag);
                }

                System.Threading.Thread.Sleep(ConstantParam.CHECK_SERVICE_INTERVAL);
            }

            return false;
        }

        /// <summary>
        /// Returning rather than breaking has the same effect here: the action runs once and
        /// nothing follows the loop.
        /// </summary>
        public static void WhenServiceReadyRun(Action<uint, bool> fun, uint deviceId, bool tag)
        {
            for (int idx = 0; idx < RETRY_MAX_COUNT; idx++)
            {
                if (LoadDll.RpcGetServiceStatus() == SERVICE_READY)
                {
                    fun(deviceId, tag);
                    return;
                }

                System.Threading.Thread.Sleep(ConstantParam.CHECK_SERVICE_INTERVAL);
            }
        }



        /// <summary>
        /// Returns null when the service is not ready, so callers of the string form must check for
        /// null.
        /// </summary>
        public static string WhenServiceReadyRun(Func<uint, string> fun, uint deviceId)
        {
            for (int idx = 0; idx < RETRY_MAX_COUNT; idx++)
            {
                if (LoadDll.RpcGetServiceStatus() == SERVICE_READY)
                {
                    return fun(deviceId);
                }

                System.Threading.Thread.Sleep(ConstantParam.CHECK_SERVICE_INTERVAL);
            }

            return null;
        }

        /// <summary>
        /// A skipped call yields 0, indistinguishable from a real result of 0.
        /// </summary>
        public static int WhenServiceReadyRunInt(Func<uint, int> fun, uint deviceId)
        {

            for (int idx = 0; idx < RETRY_MAX_COUNT; idx++)
            {
                if (LoadDll.RpcGetServiceStatus() == SERVICE_READY)
                {
                    return fun(deviceId);
                }

                System.Threading.Thread.Sleep(ConstantParam.CHECK_SERVICE_INTERVAL);
            }

            return 0;
        }

        /// <summary>
        /// Runs an action that takes only a flag, with no device id; nothing is returned either
        /// way.
        /// </summary>
        public static void WhenServiceReadyRun(Action<bool> action, bool tag)
        {
            for (int idx = 0; idx < RETRY_MAX_COUNT; idx++)
            {
                if (LoadDll.RpcGetServiceStatus() == SERVICE_READY)
                {
                    action(tag);
                    break;
                }

                System.Threading.Thread.Sleep(ConstantParam.CHECK_SERVICE_INTERVAL);
            }
        }
    }
}
