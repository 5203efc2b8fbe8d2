/*
 * Shortens a TextBlock's text once, on its first Loaded event, so that it can be toggled back to
 * full length later. In description mode it flags IsNeedMulLine when the text measured as one line
 * is wider than the control. If the text has more than two non-empty lines, it keeps the first two
 * in SubstringText and the full text in SourceText. In title mode it cuts the text where the third
 * laid-out line begins and appends "...". Later changes to DisplayMode swap Text between
 * SourceText and SubstringText, and set wrapping in description mode, but only after Loaded has
 * set IsNeedMulLine.
 */
using System;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Documents;
using LANLAREL.NotificationCenter.Win8.Source;

namespace LANLAREL.NotificationCenter.Win8.Controls
{
    public class AutoCollapseTextBlock : TextBlock
    {
        /// <summary>
        /// Number of source lines kept when a description is collapsed.
        /// </summary>
        private const int describeMaximumLines = 2;
        private const string postfixOfTitle = "...";

        public static readonly DependencyProperty CurrentCollapseModeProperty =
        DependencyProperty.Register("CurrentCollapseMode", typeof(CollapseMode), typeof(AutoCollapseTextBlock), new PropertyMetadata(CollapseMode.NotificatonDescribe));
        public static readonly DependencyProperty SourceTextProperty =
      DependencyProperty.Register("SourceText", typeof(string), typeof(AutoCollapseTextBlock), new PropertyMetadata(""));
        public static readonly DependencyProperty SubstringTextProperty =
                  DependencyProperty.Register("SubstringText", typeof(string), typeof(AutoCollapseTextBlock), new PropertyMetadata(""));
        /// <summary>
        /// The change callback runs only when the value changes, so the default value alone never
        /// triggers a swap.
        /// </summary>
        public static readonly DependencyProperty DisplayModeProperty =
                 DependencyProperty.Register("DisplayMode", typeof(DescDetailsViewMode), typeof(AutoCollapseTextBlock),
              new FrameworkPropertyMetadata(DescDetailsViewMode.HiddenDetailsTextKey, OnModePropertyChanged));


        public static readonly DependencyProperty IsNeedMulLineProperty =
            DependencyProperty.Register("IsNeedMulLine", typeof(bool), typeof(AutoCollapseTextBlock), new PropertyMetadata(false));

        /// <summary>
        /// Stops a repeated Loaded event from truncating the text again and appending to
        /// SubstringText a second time.
        /// </summary>
        private bool isLoaded;

        public AutoCollapseTextBlock()
        {
            this.Loaded += AutoCollapseTextBlock_Loaded;
        }
        public CollapseMode CurrentCollapseMode
        {
            get { return (CollapseMode)this.GetValue(CurrentCollapseModeProperty); }
            set { this.SetValue(CurrentCollapseModeProperty, value); }
        }

        public string SourceText
        {
            get { return (string)this.GetValue(SourceTextProperty); }
            set { this.SetValue(SourceTextProperty, value); }
        }

        public string SubstringText
        {
            get { return (string)this.GetValue(SubstringTextProperty); }
            set { this.SetValue(SubstringTextProperty, value); }
        }

        public DescDetailsViewMode DisplayMode
        {
            get { return (DescDetailsViewMode)this.GetValue(DisplayModeProperty); }
            set { this.SetValue(DisplayModeProperty, value); }
        }
        private static void OnModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Does nothing unless Loaded marked the text as needing collapse.
            bool isNeedMulLine = (bool)d.GetValue(IsNeedMulLineProperty);
            if (isNeedMulLine)
            {
                CollapseMode currentCollapseMode = (CollapseMode)d.GetValue(CurrentCollapseModeProperty);

                string substringText = (string)d.GetValue(SubstringTextProperty);
                string sourceText = (string)d.GetValue(SourceTextProperty);
                // HiddenDetailsTextKey restores the full text with wrapping; any other mode shows
                // the shortened text without wrapping.
                if ((DescDetailsViewMode)e.NewValue == DescDetailsViewMode.HiddenDetailsTextKey)
                {
                    // A description that is only too wide has an empty SubstringText, so for it
                    // only the wrapping changes.
                    if (!string.IsNullOrEmpty(substringText))
                    {
                        d.SetValue(TextBlock.TextProperty, sourceText);
                    }
                    if (currentCollapseMode == CollapseMode.NotificatonDescribe)
                    {
                        d.SetValue(TextBlock.TextWrappingProperty, TextWrapping.Wrap);
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(substringText))
                    {
                        d.SetValue(TextBlock.TextProperty, substringText);
                    }

                    if (currentCollapseMode == CollapseMode.NotificatonDescribe)
                    {
                        d.SetValue(TextBlock.TextWrappingProperty, TextWrapping.NoWrap);
                    }
                }
            }
        }
        public bool IsNeedMulLine
        {
            get { return (bool)this.GetValue(IsNeedMulLineProperty); }
            set { this.SetValue(IsNeedMulLineProperty, value); }
        }

        private void AutoCollapseTextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            if (isLoaded)
            {
                return;
            }
            isLoaded = true;
            if (CurrentCollapseMode == CollapseMode.NotificatonDescribe)
            {
                Typeface typeface = new Typeface(FontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
                // Measures the whole text as one unwrapped line in normal style and weight, then
                // compares it with the width laid out at Loaded.
                double textWidth = MeasureTextWidth(Text, FontSize, typeface);
                IsNeedMulLine = textWidth > this.ActualWidth;

                // Splits on each '\r' and '\n' character and drops empty entries, so blank lines
                // are not counted. Example: "a\r\n\r\nb\r\nc" gives [a, b, c], and 3 > 2 makes
                // SubstringText "a\r\nb".
                string[] allTextArray = this.Text.Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                if (allTextArray.Length > describeMaximumLines)
                {
                    IsNeedMulLine = true;
                    this.SourceText = this.Text;
                    for (int i = 0; i < describeMaximumLines; i++)
                    {
                        // SubstringText starts from its "" default, so these appends build it from
                        // scratch.
                        this.SubstringText += allTextArray[i];
                        if (i < (describeMaximumLines - 1))
                        {
                            this.SubstringText += "\r\n";
                        }
                    }
                    this.Text = SubstringText;
                }
            }
            else if (CurrentCollapseMode == CollapseMode.NotificationTitle)
            {
                TextPointer start = this.ContentStart;//获取文本起始位置
                // Points to the start of the line two lines after the first. It is null when the
                // text lays out in two lines or fewer, and then the title is left unchanged.
                TextPointer end = start.GetLineStartPosition(2);
                if (end != null)
                {
                    int nextLinePosition = start.GetOffsetToPosition(end);
                    if (nextLinePosition > 3)//超过3个索引，表示文本一定长度
                    {
                        IsNeedMulLine = true;
                        this.SourceText = this.Text;
                        // Three characters are removed to make room for the suffix. Example: an
                        // offset of 40 keeps characters 0 to 36 and then adds "...".
                        this.SubstringText = this.SourceText.Substring(0, nextLinePosition - 3);
                        this.SubstringText += postfixOfTitle;
                        this.Text = this.SubstringText;
                    }
                }
            }
        }
        private double MeasureTextWidth(string text, double fontSize, Typeface typeface)
        {
            FormattedText formattedText = new FormattedText(
             text,
              System.Globalization.CultureInfo.InvariantCulture,
             FlowDirection.LeftToRight,
              typeface,
              fontSize,
              this.Foreground);

            // Trailing spaces count toward the width.
            return formattedText.WidthIncludingTrailingWhitespace;
        }
    }
}
