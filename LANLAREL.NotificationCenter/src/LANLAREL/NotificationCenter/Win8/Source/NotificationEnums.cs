namespace LANLAREL.NotificationCenter.Win8.Source {
	/// <summary>
	/// Severity of a notification; the list shows Critical first, then Recommended, then Optional.
	/// </summary>
	public enum NotificationSeverity {
		Critical,
		Recommended,
		Optional
	}

	/// <summary>
	/// How an item's description is shown; each name is also the key of the details link's text.
	/// </summary>
	public enum DescDetailsViewMode {
		ViewDetailsTextKey,
		HiddenDetailsTextKey
	}

	/// <summary>
	/// What an AutoCollapseTextBlock shortens: a notification's description or its title.
	/// </summary>
	public enum CollapseMode {
		NotificatonDescribe,
		NotificationTitle
	}
}
