/*
 * Keeps a login session with a remote SOAP security service open for as long as the object lives.
 * The constructor logs in with the given login parameters and parses the reply into session data.
 * On success it starts one static timer that sends a keep-alive request asynchronously every
 * period. A keep-alive reply carrying a non-OK error code makes the instance log out and log in
 * again. A static mutex guards the session and login data across caller, timer and completion
 * threads, and the finalizer stops the timer this instance owns before logging out.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Threading;
using EWSBraveLor.ch.caldavan.secure360.security;
using NLog;

namespace EWSBraveLor
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class EWsSecurity : Security
    {
        #region Private Members

        private static Logger m_Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Static, so one lock is shared by every instance and guards reads and writes of _Sid and
        /// _LoginParam.
        /// </summary>
        private static Mutex _mxSid = new Mutex();
        /// <summary>
        /// Replaced wholesale by SessionStart's deserialization; read only through the locked
        /// getters.
        /// </summary>
        private SessionInfoData _Sid;
        private LoginParam _LoginParam;
        private ErrorHandler _errHandler;
        /// <summary>
        /// Static, so only one keep-alive timer runs at a time across all instances.
        /// </summary>
        private static System.Threading.Timer _keepAliveTimer;
        /// <summary>
        /// The timer this instance started, so that stopping it leaves a later instance's timer
        /// running.
        /// </summary>
        private System.Threading.Timer _startedTimer;
        /// <summary>
        /// Milliseconds, so 120000 is two minutes; used both as the delay before the first tick and
        /// as the interval.
        /// </summary>
        private static int timeoutperiod = 120000;
        #endregion
        public EWsSecurity(LoginParam lp)
        {
            _LoginParam = lp;
            _Sid = new SessionInfoData();
            // An earlier instance's timer is stopped, as the shared timer now belongs to this one.
            if (_keepAliveTimer != null) _keepAliveTimer.Dispose();
            _keepAliveTimer = null;
            _errHandler = new ErrorHandler();

            // The timer starts only when login yielded a session id; otherwise no keep-alive is
            // ever sent.
            if (SessionStart())
            {
                // start the keep-session alive
                KeepSessionAliveStart();
            }            
        }

        /// <summary>
        /// Stops the timer only if this instance created it, then logs out if a session id is held.
        /// </summary>
        ~EWsSecurity()
        {
            // stop the keep session alive
            KeepSessionAliveStop();

            // finally, stop the session
            SessionStop();
        }

        /// <summary>
        /// Returns "" rather than null when no error description is present.
        /// </summary>
        public string getErrorInfo()
        {
            string ei = "";
            _mxSid.WaitOne();
            if (_Sid.ErrorInfo    != null &&
                _Sid.ErrorInfo.ErrorDescr != null) ei = _Sid.ErrorInfo.ErrorDescr;
            _mxSid.ReleaseMutex();

            return ei;
        }

        /// <summary>
        /// Returns "" rather than null while no session is held.
        /// </summary>
        public string getSessionID()
        {
            string sid = "";
            _mxSid.WaitOne();
            if (_Sid.SessionInfo != null &&
                _Sid.SessionInfo.SessionId != null) sid = _Sid.SessionInfo.SessionId;
            _mxSid.ReleaseMutex();

            return sid;
        }

        public string getServiceID()
        {
            _mxSid.WaitOne();
            string sid = _LoginParam.ServiceId;
            _mxSid.ReleaseMutex();

            return sid;
        }

        /// <summary>
        /// Returns true only when the reply deserializes and carries a session id. Any exception is
        /// logged and gives false.
        /// </summary>
        private Boolean SessionStart()
        {
            try
            {
                _mxSid.WaitOne();
                string loginParam = _LoginParam.Serialize();
                _mxSid.ReleaseMutex();

                string loginResult = Login(loginParam);

                _mxSid.WaitOne();
                Boolean bRC = SessionInfoData.Deserialize(loginResult, out _Sid);
                if (bRC == true)
                {
                    if (_Sid.SessionInfo == null || _Sid.SessionInfo.SessionId == null) bRC = false;
                }

                _mxSid.ReleaseMutex();
                return bRC;
            }
            catch (Exception ex)
            {
                m_Log.Error("SessionStart failed: ", ex);
            }
            return false;
        }

        /// <summary>
        /// Logout is sent only for a non-empty session id, and its reply is ignored. Here the lock
        /// stays held across the call.
        /// </summary>
        private void SessionStop()
        {
            try
            {
                _mxSid.WaitOne();
                if (_Sid.SessionInfo != null &&
                    _Sid.SessionInfo.SessionId != null &&
                    _Sid.SessionInfo.SessionId.Length > 0)
                {
                    AuthenticationParam ap = new AuthenticationParam();
                    ap.Authentication.SessionId = _Sid.SessionInfo.SessionId;

                    Logout(ap.Serialize());
                }

                _mxSid.ReleaseMutex();
            }
            catch (Exception ex)
            {
                _mxSid.ReleaseMutex();
                m_Log.Error("SessionStop failed: ", ex);
            }
        }

        /// <summary>
        /// The completion handler is subscribed only when this instance creates the timer.
        /// </summary>
        private void KeepSessionAliveStart()
        {
            if (_keepAliveTimer == null)
            {
                // The first tick comes only after one full period, not at once. The timer holds
                // this instance only weakly, so an instance that its owner dropped is finalized.
                _keepAliveTimer = new Timer(OnKeepSessionAliveTick, new WeakReference(this), timeoutperiod, timeoutperiod);
                _startedTimer = _keepAliveTimer;

                // subscribe to the event
                KeepSessionAliveCompleted += OnKeepSessionAliveCompleted;
            }
        }

        private void KeepSessionAliveStop()
        {
            if (_keepAliveTimer != null && _keepAliveTimer == _startedTimer)
            {
                _keepAliveTimer.Dispose();
                _keepAliveTimer = null;
            }

            // and unsubscribe from the event
            KeepSessionAliveCompleted -= OnKeepSessionAliveCompleted;
        }

        /// <summary>
        /// Static and reached through a weak reference, so a tick for an instance that has already
        /// been collected does nothing.
        /// </summary>
        private static void OnKeepSessionAliveTick(Object stateInfo)
        {
            EWsSecurity sec = (EWsSecurity)((WeakReference)stateInfo).Target;
            if (sec != null)
            {
                sec.OnKeepSessionAlive(null);
            }
        }

        private void OnKeepSessionAlive(Object stateInfo)
        {
            AuthenticationParam ap = new AuthenticationParam();
            ap.Authentication.ServiceId = this.getServiceID();
            ap.Authentication.SessionId = this.getSessionID();

            // Skips the request while no session is held, for example after a failed login.
            if (ap.Authentication.SessionId != null && ap.Authentication.SessionId.Length > 0)
            {
                string aps = ap.Serialize();
                KeepSessionAliveAsync(aps);
            }
        }

        /// <summary>
        /// Reading args.Result throws when the call failed or was cancelled. That exception is
        /// caught and logged here, so a transport failure does not trigger ReInit.
        /// </summary>
        private static void OnKeepSessionAliveCompleted(Object sender, KeepSessionAliveCompletedEventArgs args)
        {
            // get a reference to the sender of the event
            EWsSecurity sec = (EWsSecurity)sender;

            if (sec != null)
            {
                try
                {
                    XmlDocument xdoc = new XmlDocument();
                    xdoc.LoadXml(args.Result);

                    errCode ec = sec._errHandler.HandleError(xdoc.SelectSingleNode("ErrorInfoData/ErrorInfo"), false);
                    if (ec != errCode.OK)
                    {
                        sec.ReInit();
                    }
                }
                catch (Exception ex)
                {
                    m_Log.Error("OnKeepSessionAliveCompleted failed: ", ex);
                }
            }
        }

        /// <summary>
        /// Logs out, then in again. Always returns OK, even when the new login fails; the outcome
        /// only shows in the log.
        /// </summary>
        private int ReInit()
        {
            SessionStop();
            if (SessionStart() == false)
            {
                m_Log.Error("unable to reinitialize session.");
            }
            else
            {
                m_Log.Info("session successfully reinitialized.");
            }
            return (int)errCode.OK;
        }

        /// <summary>
        /// Change(0, period) fires a tick at once and then every period, so the next keep-alive
        /// reply decides whether to reinitialize. This does nothing when no timer is running.
        /// </summary>
        public static void ReInitSession()
        {
            if (_keepAliveTimer != null)
            {
                _keepAliveTimer.Change(0, timeoutperiod);
            }
        }
    }
}
