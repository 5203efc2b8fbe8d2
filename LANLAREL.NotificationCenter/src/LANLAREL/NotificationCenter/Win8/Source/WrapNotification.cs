/*
 * Bindable wrapper for one notification in the list. Severity, Title, Actiontext, Icon and
 * IsShowCloseHelpIco raise PropertyChanged on every set, even when the value is unchanged, while
 * Id, ActionUrl, From, Description and CreateDate are plain auto-properties, so later changes to
 * them are not announced to bindings. DescViewMode drives the derived DetailsViewSwitchText, and
 * both labels are read from Constant's text map.
 */
using System;
using Torritix.Foundation.Plugins.Notification;
using System.ComponentModel;
using NotificationCenter.ServiceProxy.Interfaces;

namespace LANLAREL.NotificationCenter.Win8.Source {
	public class WrapNotification : INotifyPropertyChanged {
		private NotificationSeverity severity;
		private string title;
		private string actiontext;
		private string icon;
		private bool isShowCloseHelpIco;
		private DescDetailsViewMode descViewMode;

		public WrapNotification() {
			// Starts with details hidden, so DetailsViewSwitchText first reads View Details.
			this.descViewMode = DescDetailsViewMode.HiddenDetailsTextKey;
			this.isShowCloseHelpIco = false;
		}

		public string Id {
			get;set;
		}

		public string ActionUrl {
			get; set;
		}

		public string From {
			get; set;
		}

		public string Description {
			get; set;
		}

		public DateTime CreateDate {
			get; set;
		}
		
		public NotificationSeverity Severity {
			get {
				return this.severity;
			}
			set {
				this.severity = value;
				this.OnPropertyChanged("Severity");
			}
		}
		
		public string Title {
			get {
				return this.title;
			}
			set {
				this.title = value;
				this.OnPropertyChanged("Title");
			}
		}
		
		public string Actiontext {
			get {
				return this.actiontext;
			}
			set {
				this.actiontext = value;
				this.OnPropertyChanged("Actiontext");
			}
		}
		
		public string Icon {
			get {
				return this.icon;
			}
			set {
				this.icon = value;
				this.OnPropertyChanged("Icon");
			}
		}
		public bool IsShowCloseHelpIco {
			get
			{
				return isShowCloseHelpIco;
			}
			set
			{
				this.isShowCloseHelpIco = value;
				this.OnPropertyChanged("IsShowCloseHelpIco");
			}
		}

		public DescDetailsViewMode DescViewMode {
			get {
				return descViewMode;
			}
			set {
				// Notifies only on a real change, and also announces DetailsViewSwitchText because
				// that text is computed from this mode.
				if (this.descViewMode != value) {
					this.descViewMode = value;
					this.OnPropertyChanged("DescViewMode");
					this.OnPropertyChanged("DetailsViewSwitchText");
				}
			}
		}

		public string DetailsViewSwitchText {
			get {

				// The label names the opposite mode: in ViewDetailsTextKey mode it looks up
				// HiddenDetailsTextKey (Hide Details), and the reverse. The enum member name from
				// ToString is the lookup key, so it must equal Constant's key string; any other
				// mode gives an empty string.
				if (this.DescViewMode == DescDetailsViewMode.ViewDetailsTextKey) {
					return Constant.GetTextFromResource(DescDetailsViewMode.HiddenDetailsTextKey.ToString());
				} else if (DescViewMode == DescDetailsViewMode.HiddenDetailsTextKey) {
					return Constant.GetTextFromResource(DescDetailsViewMode.ViewDetailsTextKey.ToString());
				} else
					return String.Empty;
			}
		}
		public string RemindMeLaterText {
			get {
				return Constant.GetTextFromResource(Constant.REMINDME_LATER_Key);
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
		public void OnPropertyChanged(string propertyName) {
			if (this.PropertyChanged != null) {
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
