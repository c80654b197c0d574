/*
 * An exception type that carries a connector ReturnCode together with a user-facing ErrorInfo
 * picked from that code. Every constructor stores the code and resolves Error through the same
 * lookup. Error is set only at construction, so assigning Code later through its public setter
 * does not update Error.
 */
using Autodesk.DesktopConnector.API;
using CollaborationUtils;
using System;

namespace DesktopConnectorInterop
{
    public class DesktopConnectorException : System.Exception
    {
        /// <summary>
        /// Both update-required codes, RequiresUpdate and ForcedUpdate, share one message. Any code
        /// not listed gets a fresh, empty ErrorInfo instead of a resource message.
        /// </summary>
        private static ErrorInfo GetErrorInfo(ReturnCode errorCode)
        {
            ErrorInfo errorInfo = null;
            switch (errorCode)
            {
                case ReturnCode.DesktopConnectorApiRequiresUpdateError:
                    errorInfo = ErrorMessagesResouces.DesktopConnectorApiRequiresUpdateMessage;
                    break;
                case ReturnCode.DesktopConnectorRequiresUpdateError:
                    errorInfo = ErrorMessagesResouces.DesktopConnectorRequireUpdateMessage;
                    break;
                case ReturnCode.DesktopConnectorForcedUpdateError:
                    errorInfo = ErrorMessagesResouces.DesktopConnectorRequireUpdateMessage;
                    break;
                case ReturnCode.DesktopConnectorNotRunningError:
                    errorInfo = ErrorMessagesResouces.DesktopConnectorNotRunningMessage;
                    break;
                case ReturnCode.DesktopConnectorNotInstalledError:
                    errorInfo = ErrorMessagesResouces.DesktopConnectorNotInstalledMessage;
                    break;
                case ReturnCode.DesktopConnectorApiError:
                    errorInfo = ErrorMessagesResouces.DesktopConnectorApiErrorMessage;
                    break;
                case ReturnCode.NoInternetConnectionError:
                    errorInfo = ErrorMessagesResouces.NoInternetConnectionErrorMessage;
                    break;
                case ReturnCode.UserNotEntitled:
                    errorInfo = ErrorMessagesResouces.UserNotEntitledMessage;
                    break;
                default:
                    errorInfo = new ErrorInfo();
                    break;
            }

            return errorInfo;
        }
        public DesktopConnectorException(ReturnCode errorCode)
        {
            Code = errorCode;
            Error = GetErrorInfo(errorCode);
        }

        public DesktopConnectorException(ReturnCode errorCode, string message)
          : base(message)
        {
            Code = errorCode;
            Error = GetErrorInfo(errorCode);
        }

        /// <summary>
        /// innerException must not be null, because its Message is read to build the base
        /// exception.
        /// </summary>
        public DesktopConnectorException(ReturnCode errorCode, Exception innerException)
          : base(innerException.Message, innerException)
        {
            Code = errorCode;
            Error = GetErrorInfo(errorCode);
        }

        public ReturnCode Code { get; set; }

        public ErrorInfo Error { get; private set; }
    }
}
