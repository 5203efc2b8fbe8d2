/*
 * Sorts notifications by ascending Severity, and within one severity puts the later CreateDate
 * first, because y is compared against x.
 */
using System;
using System.Collections.Generic;
using NotificationCenter.ServiceProxy.Interfaces;

namespace LANLAREL.NotificationCenter.Win8.Source {
	public class NotificationCompare: IComparer<WrapNotification>{
		public int Compare(WrapNotification x, WrapNotification y) {
			if (x.Severity != y.Severity) {
				return x.Severity.CompareTo(y.Severity);
			} else {
				return y.CreateDate.CompareTo(x.CreateDate);
			}
		}
	}
}
