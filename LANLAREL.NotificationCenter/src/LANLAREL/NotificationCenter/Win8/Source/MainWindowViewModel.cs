/*
 * View model for the main window: the title comes from Constant's text map, and one
 * ObservableCollection of WrapNotification, created in the constructor and never replaced, is the
 * list the view binds to.
 */
using System.Collections.ObjectModel;

namespace LANLAREL.NotificationCenter.Win8.Source{
	public  class MainWindowViewModel{
		private ObservableCollection<WrapNotification> notificationList;

		public MainWindowViewModel()
		{
			this.notificationList = new ObservableCollection<WrapNotification>();
		}

		public string WindowTitle
		{
			get
			{
				return Constant.GetTextFromResource(Constant.NOTIFICATION_TITLE_Key);
			}
		}

		public ObservableCollection<WrapNotification> NotificationList
		{
			get
			{
				return notificationList;
			}
		}
	}
}
