/*
 * Maps fixed keys to default English UI strings: the static constructor fills a private dictionary
 * once, before GetTextFromResource first runs, and every lookup reads from it. Callers pass either
 * the *_Key constants or, as WrapNotification does, enum member names that spell the same key
 * strings.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace LANLAREL.NotificationCenter.Win8.Source {
	public  static class Constant{
		 public const String DESC_DETAILS_POSTFIX = "...";
		 public const String DEFAULT_TORRITIX_NOTIFICATION_TITLE = "Torritix Notifications";
		 public const String DEFAULT_VIEW_DETAILS_DESC = "View Details";
		 public const String DEFAULT_HIDDEN_DETAILS_DESC = "Hide Details";
		 public const String DEFAULT_REMINDME_LATER_DESC = "Remind me later";
		 public const String DEFAULT_NO_NOTIFICATION_DESC = "You have no notifications";
		 public const String NOTIFICATION_TITLE_Key = "NotificationTextKey";
		 public const String VIEW_DETAILS_Key = "ViewDetailsTextKey";
		 public const String HIDDEN_DETAILS_Key = "HiddenDetailsTextKey";
		 public const String REMINDME_LATER_Key = "RemindLaterTextKey";
		 public const String NO_NOTIFICATION_Key = "NoNotificationTextKey";

		 /// <summary>
		 /// Filled only by InitTextDictionary; nothing here adds or removes entries afterwards.
		 /// </summary>
		 private static Dictionary<String, String> _textFieldDictionary;

		 static Constant() {
			 _textFieldDictionary = new Dictionary<String, String>();
			 InitTextDictionary();
		 }

		 /// <summary>
		 /// Dictionary.Add throws on a duplicate key, so every key constant must be distinct or
		 /// type initialization fails.
		 /// </summary>
		 private static void InitTextDictionary() {
			 _textFieldDictionary.Add(NOTIFICATION_TITLE_Key, DEFAULT_TORRITIX_NOTIFICATION_TITLE);
			 _textFieldDictionary.Add(VIEW_DETAILS_Key, DEFAULT_VIEW_DETAILS_DESC);
			 _textFieldDictionary.Add(HIDDEN_DETAILS_Key, DEFAULT_HIDDEN_DETAILS_DESC);
			 _textFieldDictionary.Add(REMINDME_LATER_Key, DEFAULT_REMINDME_LATER_DESC);
			 _textFieldDictionary.Add(NO_NOTIFICATION_Key, DEFAULT_NO_NOTIFICATION_DESC);
		 }

		 /// <summary>
		 /// A key that is absent returns null, not empty, because TryGetValue overwrites the
		 /// String.Empty start value with default; a null key throws ArgumentNullException.
		 /// </summary>
		 public static String GetTextFromResource(String key) {
			 String text = String.Empty;
			 _textFieldDictionary.TryGetValue(key, out text);
			 return text;
		 }
		};
}
