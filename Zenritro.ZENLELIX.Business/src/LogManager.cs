/*
 * Routes the program's logging to two NLog loggers: a main one named after this class and a second
 * one looked up by a name held in a shared constant. Both loggers are created once in the static
 * constructor, which the runtime runs before any member of this class is first used, so callers
 * need no setup and the whole process shares the same two instances. Every method reads the target
 * logger's level flag first and only then forwards to the NLog method for that level, so a
 * disabled level costs one flag read. The Discarded family mirrors the main methods for Debug,
 * Info and Error only; Warn and Fatal exist only for the main logger.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using NLog;

using Zenritro.ZENLELIX.ModelCP2.Constants;

namespace Zenritro.ZENLELIX.Business
{
	/// <summary>
	/// Wrapper for LogManagement component (NLog).
	/// </summary>
	/// <remarks>
	/// We wrapped this component so we don't need to reference NLog 
	/// assembly from other projects (UI etc.)
	/// </remarks>
	public class LogManager
	{
		/// <summary>
		/// Main logger, written once by the static constructor; every method without the Discarded
		/// prefix writes through it.
		/// </summary>
		private static Logger _logger;
		/// <summary>
		/// Second logger, kept apart from the main one so NLog configuration can route, filter or
		/// drop its records by its own logger name without touching ordinary log output.
		/// </summary>
		private static Logger _discardedLogger;

		/// <summary>
		/// Static constructor, so both loggers exist before the first log call; if either lookup
		/// throws, the type fails to initialize and every later call to this class throws
		/// TypeInitializationException.
		/// </summary>
		static LogManager()
		{
			// GetCurrentClassLogger names the logger after the class calling it, which here is
			// this wrapper, so main records carry this class's name rather than the name of the
			// code that actually logged.
			_logger = NLog.LogManager.GetCurrentClassLogger();
			// Logger names are matched against the NLog configuration rules, so the level flags of
			// this logger follow whatever rules match the constant's value, independent of the
			// main logger's levels.
			_discardedLogger = NLog.LogManager.GetLogger(Constants.General.DiscardedLogName);
		}

		#region [ Debug ]

		/// <summary>
		/// Lets callers skip building expensive debug text themselves; it reports only the main
		/// logger, not the discarded one.
		/// </summary>
		public static bool IsDebugEnabled()
		{
			return _logger.IsDebugEnabled;
		}

		/// <summary>
		/// Logs the message and the exception together at Debug, so the exception details land in
		/// the same record as the text.
		/// </summary>
		public static void Debug(string message, Exception exception)
		{
			if (_logger.IsDebugEnabled)
			{
				_logger.DebugException(message, exception);
			}
		}

		/// <summary>
		/// Takes an object, not a string; NLog renders it to text only when a target writes it, so
		/// the cost of ToString is not paid if no record is written.
		/// </summary>
		public static void Debug(object message)
		{
			if (_logger.IsDebugEnabled)
			{
				_logger.Debug(message);
			}
		}

		/// <summary>
		/// The IFormatProvider overload lets the caller fix the culture used to render numbers and
		/// dates in the arguments, for example a CultureInfo.InvariantCulture provider so that 1.5
		/// does not come out as 1,5.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "[jsmith] Not called.")]
		public static void DebugFormat(IFormatProvider provider, string format, params object[] args)
		{
			if (_logger.IsDebugEnabled)
			{
				_logger.Debug(provider, format, args);
			}
		}

		/// <summary>
		/// The one, two and three argument overloads forward to NLog overloads of the same shape,
		/// so this wrapper builds no params array for those calls.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "[jsmith] Not called.")]
		public static void DebugFormat(string format, object arg0, object arg1, object arg2)
		{
			if (_logger.IsDebugEnabled)
			{
				_logger.Debug(format, arg0, arg1, arg2);
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "[jsmith] Not called.")]
		public static void DebugFormat(string format, object arg0, object arg1)
		{
			if (_logger.IsDebugEnabled)
			{
				_logger.Debug(format, arg0, arg1);
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "[jsmith] Not called.")]
		public static void DebugFormat(string format, object arg0)
		{
			if (_logger.IsDebugEnabled)
			{
				_logger.Debug(format, arg0);
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "[jsmith] Not called.")]
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "[jsmith] Not called.")]
		public static void DebugFormat(string format, params object[] args)
		{
			if (_logger.IsDebugEnabled)
			{
				// The params array goes through unchanged; with args left empty, the format string
				// is treated as the whole message.
				_logger.Debug(format, args);
			}
		}

		#endregion [ Debug ]

		#region [ Error ]

		/// <summary>
		/// Same shape as the Debug pair but gated by IsErrorEnabled, so Error records can still be
		/// written while Debug is switched off.
		/// </summary>
		public static void Error(string message, Exception exception)
		{
			if (_logger.IsErrorEnabled)
			{
				_logger.ErrorException(message, exception);
			}
		}

		/// <summary>
		/// Object messages at Error level follow the same deferred rendering as the Debug object
		/// overload.
		/// </summary>
		public static void Error(object message)
		{
			if (_logger.IsErrorEnabled)
			{
				_logger.Error(message);
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "[jsmith] Not called.")]
		public static void ErrorFormat(IFormatProvider provider, string format, params object[] args)
		{
			if (_logger.IsErrorEnabled)
			{
				_logger.Error(provider, format, args);
			}
		}

		/// <summary>
		/// Unlike the Debug and Fatal formatted overloads, this group carries no analysis
		/// suppression attributes; the runtime behaviour is the same.
		/// </summary>
		public static void ErrorFormat(string format, object arg0, object arg1, object arg2)
		{
			if (_logger.IsErrorEnabled)
			{
				_logger.Error(format, arg0, arg1, arg2);
			}
		}

		public static void ErrorFormat(string format, object arg0, object arg1)
		{
			if (_logger.IsErrorEnabled)
			{
				_logger.Error(format, arg0, arg1);
			}
		}

		public static void ErrorFormat(string format, object arg0)
		{
			if (_logger.IsErrorEnabled)
			{
				_logger.Error(format, arg0);
			}
		}

		/// <summary>
		/// Forwards the whole array to NLog's params overload; a call like ErrorFormat("{0}/{1}",
		/// 3, 4) binds to the two-argument overload above instead, not to this one.
		/// </summary>
		public static void ErrorFormat(string format, params object[] args)
		{
			if (_logger.IsErrorEnabled)
			{
				_logger.Error(format, args);
			}
		}

		/// <summary>
		/// ErrorFormat with exception.
		/// </summary>
		/// <param name="ex">Exception</param>
		/// <param name="format">Log text format</param>
		/// <param name="args">Log text parameters</param>
		public static void ErrorFormat(Exception ex, string format, params object[] args)
		{
			// The message is formatted here before any level check, so the cost of string.Format
			// is paid even when Error is disabled, and a null format or a placeholder with no
			// matching argument (such as {1} with one argument) throws from this call instead of
			// logging. Example: format "Batch {0} failed" with argument 7 gives "Batch 7 failed".
			var message = string.Format(format, args);

			// Passing on to Error(string, Exception) applies the IsErrorEnabled check there, so
			// with Error disabled the formatted text is built and then dropped.
			Error(message, ex);
		}

		#endregion [ Error ]

		#region [ Fatal ]

		/// <summary>
		/// Fatal is the highest NLog level, so a configuration with a minimum level set anywhere
		/// from Trace up to Fatal still writes these records.
		/// </summary>
		public static void Fatal(string message, Exception exception)
		{
			if (_logger.IsFatalEnabled)
			{
				_logger.FatalException(message, exception);
			}
		}

		/// <summary>
		/// Object message at Fatal; rendering is deferred as in the other object overloads.
		/// </summary>
		public static void Fatal(object message)
		{
			if (_logger.IsFatalEnabled)
			{
				_logger.Fatal(message);
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "[jsmith] Not called.")]
		public static void FatalFormat(IFormatProvider provider, string format, params object[] args)
		{
			if (_logger.IsFatalEnabled)
			{
				_logger.Fatal(provider, format, args);
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "[jsmith] Not called.")]
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "[jsmith] Not called.")]
		public static void FatalFormat(string format, object arg0, object arg1, object arg2)
		{
			if (_logger.IsFatalEnabled)
			{
				_logger.Fatal(format, arg0, arg1, arg2);
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "[jsmith] Not called.")]
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "[jsmith] Not called.")]
		public static void FatalFormat(string format, object arg0, object arg1)
		{
			if (_logger.IsFatalEnabled)
			{
				_logger.Fatal(format, arg0, arg1);
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "[jsmith] Not called.")]
		public static void FatalFormat(string format, object arg0)
		{
			if (_logger.IsFatalEnabled)
			{
				_logger.Fatal(format, arg0);
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "[jsmith] Not called.")]
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "[jsmith] Not called.")]
		public static void FatalFormat(string format, params object[] args)
		{
			if (_logger.IsFatalEnabled)
			{
				_logger.Fatal(format, args);
			}
		}

		#endregion [ Fatal ]

		#region [ Info ]

		/// <summary>
		/// Info pair, gated by IsInfoEnabled; it writes to the main logger with message and
		/// exception in one record.
		/// </summary>
		public static void Info(string message, Exception exception)
		{
			if (_logger.IsInfoEnabled)
			{
				_logger.InfoException(message, exception);
			}
		}

		public static void Info(object message)
		{
			if (_logger.IsInfoEnabled)
			{
				_logger.Info(message);
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "[jsmith] Not called.")]
		public static void InfoFormat(IFormatProvider provider, string format, params object[] args)
		{
			if (_logger.IsInfoEnabled)
			{
				_logger.Info(provider, format, args);
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "[jsmith] Not called.")]
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "[jsmith] Not called.")]
		public static void InfoFormat(string format, object arg0, object arg1, object arg2)
		{
			if (_logger.IsInfoEnabled)
			{
				_logger.Info(format, arg0, arg1, arg2);
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "[jsmith] Not called.")]
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "[jsmith] Not called.")]
		public static void InfoFormat(string format, object arg0, object arg1)
		{
			if (_logger.IsInfoEnabled)
			{
				_logger.Info(format, arg0, arg1);
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "[jsmith] Not called.")]
		public static void InfoFormat(string format, object arg0)
		{
			if (_logger.IsInfoEnabled)
			{
				_logger.Info(format, arg0);
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "[jsmith] Not called.")]
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "[jsmith] Not called.")]
		public static void InfoFormat(string format, params object[] args)
		{
			if (_logger.IsInfoEnabled)
			{
				_logger.Info(format, args);
			}
		}

		#endregion [ Info ]

		#region [ Warn ]

		/// <summary>
		/// Warn pair on the main logger; there is no Discarded counterpart for Warn.
		/// </summary>
		public static void Warn(string message, Exception exception)
		{
			if (_logger.IsWarnEnabled)
			{
				_logger.WarnException(message, exception);
			}
		}

		public static void Warn(object message)
		{
			if (_logger.IsWarnEnabled)
			{
				_logger.Warn(message);
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "[jsmith] Not called.")]
		public static void WarnFormat(IFormatProvider provider, string format, params object[] args)
		{
			if (_logger.IsWarnEnabled)
			{
				_logger.Warn(provider, format, args);
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "[jsmith] Not called.")]
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "[jsmith] Not called.")]
		public static void WarnFormat(string format, object arg0, object arg1, object arg2)
		{
			if (_logger.IsWarnEnabled)
			{
				_logger.Warn(format, arg0, arg1, arg2);
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "[jsmith] Not called.")]
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "[jsmith] Not called.")]
		public static void WarnFormat(string format, object arg0, object arg1)
		{
			if (_logger.IsWarnEnabled)
			{
				_logger.Warn(format, arg0, arg1);
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "[jsmith] Not called.")]
		public static void WarnFormat(string format, object arg0)
		{
			if (_logger.IsWarnEnabled)
			{
				_logger.Warn(format, arg0);
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "[jsmith] Not called.")]
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "[jsmith] Not called.")]
		public static void WarnFormat(string format, params object[] args)
		{
			if (_logger.IsWarnEnabled)
			{
				_logger.Warn(format, args);
			}
		}

		#endregion [ Warn ]

		#region [ Discarded Log Manager ]

		#region [ Discarded Debug ]

		/// <summary>
		/// Same pattern as Debug(string, Exception), but the check and the write both use the
		/// second logger, so its own configuration decides whether anything is written.
		/// </summary>
		public static void DiscardedDebug(string message, Exception exception)
		{
			if (_discardedLogger.IsDebugEnabled)
			{
				_discardedLogger.DebugException(message, exception);
			}
		}

		public static void DiscardedDebug(object message)
		{
			if (_discardedLogger.IsDebugEnabled)
			{
				_discardedLogger.Debug(message);
			}
		}

		/// <summary>
		/// Unlike the main logger's format overloads, the Discarded ones carry no analysis
		/// suppression attributes; forwarding is identical, including the provider argument.
		/// </summary>
		public static void DiscardedDebugFormat(IFormatProvider provider, string format, params object[] args)
		{
			if (_discardedLogger.IsDebugEnabled)
			{
				_discardedLogger.Debug(provider, format, args);
			}
		}

		public static void DiscardedDebugFormat(string format, object arg0, object arg1, object arg2)
		{
			if (_discardedLogger.IsDebugEnabled)
			{
				_discardedLogger.Debug(format, arg0, arg1, arg2);
			}
		}

		public static void DiscardedDebugFormat(string format, object arg0, object arg1)
		{
			if (_discardedLogger.IsDebugEnabled)
			{
				_discardedLogger.Debug(format, arg0, arg1);
			}
		}

		public static void DiscardedDebugFormat(string format, object arg0)
		{
			if (_discardedLogger.IsDebugEnabled)
			{
				_discardedLogger.Debug(format, arg0);
			}
		}

		/// <summary>
		/// Forwards the params array unchanged to the second logger at Debug level.
		/// </summary>
		public static void DiscardedDebugFormat(string format, params object[] args)
		{
			if (_discardedLogger.IsDebugEnabled)
			{
				_discardedLogger.Debug(format, args);
			}
		}

		#endregion [ Discarded Debug ]

		#region [ Discarded Info ]

		/// <summary>
		/// Info level on the second logger; the level check is separate from the main logger's, so
		/// one can be enabled while the other is off.
		/// </summary>
		public static void DiscardedInfo(string message, Exception exception)
		{
			if (_discardedLogger.IsInfoEnabled)
			{
				_discardedLogger.InfoException(message, exception);
			}
		}

		public static void DiscardedInfo(object message)
		{
			if (_discardedLogger.IsInfoEnabled)
			{
				_discardedLogger.Info(message);
			}
		}

		public static void DiscardedInfoFormat(IFormatProvider provider, string format, params object[] args)
		{
			if (_discardedLogger.IsInfoEnabled)
			{
				_discardedLogger.Info(provider, format, args);
			}
		}

		public static void DiscardedInfoFormat(string format, object arg0, object arg1, object arg2)
		{
			if (_discardedLogger.IsInfoEnabled)
			{
				_discardedLogger.Info(format, arg0, arg1, arg2);
			}
		}

		public static void DiscardedInfoFormat(string format, object arg0, object arg1)
		{
			if (_discardedLogger.IsInfoEnabled)
			{
				_discardedLogger.Info(format, arg0, arg1);
			}
		}

		public static void DiscardedInfoFormat(string format, object arg0)
		{
			if (_discardedLogger.IsInfoEnabled)
			{
				_discardedLogger.Info(format, arg0);
			}
		}

		public static void DiscardedInfoFormat(string format, params object[] args)
		{
			if (_discardedLogger.IsInfoEnabled)
			{
				_discardedLogger.Info(format, args);
			}
		}

		#endregion [ Discarded Info ]

		#region [ Discarded Error ]

		/// <summary>
		/// Error level on the second logger; this pair is what DiscardedErrorFormat with an
		/// exception calls.
		/// </summary>
		public static void DiscardedError(string message, Exception exception)
		{
			if (_discardedLogger.IsErrorEnabled)
			{
				_discardedLogger.ErrorException(message, exception);
			}
		}

		public static void DiscardedError(object message)
		{
			if (_discardedLogger.IsErrorEnabled)
			{
				_discardedLogger.Error(message);
			}
		}

		public static void DiscardedErrorFormat(IFormatProvider provider, string format, params object[] args)
		{
			if (_discardedLogger.IsErrorEnabled)
			{
				_discardedLogger.Error(provider, format, args);
			}
		}

		public static void DiscardedErrorFormat(string format, object arg0, object arg1, object arg2)
		{
			if (_discardedLogger.IsErrorEnabled)
			{
				_discardedLogger.Error(format, arg0, arg1, arg2);
			}
		}

		public static void DiscardedErrorFormat(string format, object arg0, object arg1)
		{
			if (_discardedLogger.IsErrorEnabled)
			{
				_discardedLogger.Error(format, arg0, arg1);
			}
		}

		public static void DiscardedErrorFormat(string format, object arg0)
		{
			if (_discardedLogger.IsErrorEnabled)
			{
				_discardedLogger.Error(format, arg0);
			}
		}

		public static void DiscardedErrorFormat(string format, params object[] args)
		{
			if (_discardedLogger.IsErrorEnabled)
			{
				_discardedLogger.Error(format, args);
			}
		}

		/// <summary>
		/// ErrorFormat with exception.
		/// </summary>
		/// <param name="ex">Exception</param>
		/// <param name="format">Log text format</param>
		/// <param name="args">Log text parameters</param>
		public static void DiscardedErrorFormat(Exception ex, string format, params object[] args)
		{
			// Formats before any check, as in the main ErrorFormat with exception: it throws on a
			// null or mismatched format even when the second logger's Error level is off.
			var message = string.Format(format, args);

			// The IsErrorEnabled check of the second logger is applied inside DiscardedError,
			// after the message has been built.
			DiscardedError(message, ex);
		}

		#endregion [ Error ]

		#endregion  [ Discarded Log Manager ]
	}
}
