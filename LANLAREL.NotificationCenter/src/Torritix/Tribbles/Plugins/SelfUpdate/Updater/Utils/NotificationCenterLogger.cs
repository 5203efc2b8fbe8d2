/*
 * Adapts a log4net logger to the common logging ILog interface. Info, Debug, Warning, Error and
 * Fatal map to the log4net level of the same meaning, and Dump also writes at Debug. Each level
 * has three overloads: plain text, an exception flattened by GetExceptionFullMessage, and a format
 * string expanded by StringUtil.Format; with a null logger every call writes nothing.
 */
using System;
using System.Diagnostics;
using System.Text;
using Torritix.Tribbles.Common.Logging;
using log4net;

namespace Torritix.Tribbles.Plugins.SelfUpdate.Updater.Utils {
	internal class NotificationCenterLogger : Torritix.Tribbles.Common.Logging.ILog {
		private log4net.ILog logger;

		public NotificationCenterLogger(log4net.ILog logger) {
			this.logger = logger;
		}

		public void Info(string message) {
			if (logger != null)
				logger.Info(message);
		}

		public void Info(Exception ex) {
			this.Info(GetExceptionFullMessage(ex));
		}

		public void Info(string format, params object[] args) {
			if (logger != null)
				this.Info(Torritix.Tribbles.Common.StringUtil.Format(format, args));
		}

		public void Debug(string message) {
			if (logger != null)
				logger.Debug(message);
		}

		public void Debug(Exception ex) {
			this.Debug(GetExceptionFullMessage(ex));
		}

		public void Debug(string format, params object[] args) {
			if (logger != null)
				this.Debug(Torritix.Tribbles.Common.StringUtil.Format(format, args));
		}

		public void Warning(string message) {
			if (logger != null)
				logger.Warn(message);
		}

		public void Warning(Exception ex) {
			this.Warning(GetExceptionFullMessage(ex));
		}

		public void Warning(string format, params object[] args) {
			if (logger != null)
				this.Warning(Torritix.Tribbles.Common.StringUtil.Format(format, args));
		}

		/// <summary>
		/// Returns true even when no logger is set and nothing was written.
		/// </summary>
		public bool Error(string message) {
			if (logger != null)
				logger.Error(message);
			return true;
		}

		public bool Error(Exception ex) {
			return this.Error(GetExceptionFullMessage(ex));
		}

		public bool Error(string format, params object[] args) {
			// Stays false when logger is null, because formatting and writing are both skipped.
			bool isAdded = false;
			if (logger != null)
				isAdded = this.Error(Torritix.Tribbles.Common.StringUtil.Format(format, args));
			return isAdded;
		}

		public void Fatal(string message) {
			if (logger != null)
				logger.Fatal(message);
		}

		public void Fatal(Exception ex) {
			this.Fatal(GetExceptionFullMessage(ex));
		}

		public void Fatal(string format, params object[] args) {
			if (logger != null)
				this.Fatal(Torritix.Tribbles.Common.StringUtil.Format(format, args));
		}

		public void Dump(string message) {
			if (logger != null)
				logger.Debug(message);
		}

		public void Dump(Exception ex) {
			this.Dump(GetExceptionFullMessage(ex));
		}

		public void Dump(string format, params object[] args) {
			if (logger != null)
				this.Dump(Torritix.Tribbles.Common.StringUtil.Format(format, args));
		}

		private static string GetExceptionFullMessage(Exception ex) {
			// A null exception becomes an empty string, which is still passed on to the logger.
			if (ex == null)
				return string.Empty;
			StringBuilder sb = new StringBuilder();
			// Walks from the outermost exception inward, adding each message and stack trace on
			// their own lines; an outer exception with one inner yields four lines: outer message,
			// outer stack, inner message, inner stack.
			for (Exception runningEx = ex; runningEx != null; runningEx = runningEx.InnerException) {
				sb.AppendLine(runningEx.Message);
				sb.AppendLine(runningEx.StackTrace);
			}
			return sb.ToString();
		}
	}
}
