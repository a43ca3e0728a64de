namespace WindowsBackUp.Views
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;

    public sealed partial class KeywordTextBlock : TextBlock
    {
        /// <summary>
        /// One entry per keyword match found by HighlightKeyword; its count is published through
        /// KeywordCount.
        /// </summary>
        private List<TextRange> highlightedRanges;

        public KeywordTextBlock()
        {
            // The block itself shows an arrow; only clickable keyword links switch to a hand
            // cursor.
            Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Backs the Text property below, not the inherited TextBlock.Text; its callback copies the
        /// value into the base text and re-highlights.
        /// </summary>
        public static readonly DependencyProperty HighlightTextProperty = DependencyProperty.Register(ResourceLookup.aup(249320770), typeof(string), typeof(KeywordTextBlock), new PropertyMetadata((object) null, new PropertyChangedCallback(OnHighlightPropertyChanged)));
        public static readonly DependencyProperty KeywordProperty = DependencyProperty.Register(ResourceLookup.aup(249321447), typeof(string), typeof(KeywordTextBlock), new PropertyMetadata((object) null, new PropertyChangedCallback(OnHighlightPropertyChanged)));
        /// <summary>
        /// The styling properties here have no change callback, so a new value only shows on the
        /// next highlighting pass.
        /// </summary>
        public static readonly DependencyProperty KeywordForegroundProperty = DependencyProperty.Register(ResourceLookup.aup(249321433), typeof(Brush), typeof(KeywordTextBlock), new PropertyMetadata(Brushes.Red));
        public static readonly DependencyProperty KeywordBackgroundProperty = DependencyProperty.Register(ResourceLookup.aup(249321409), typeof(Brush), typeof(KeywordTextBlock), new PropertyMetadata(Brushes.Transparent));
        public static readonly DependencyProperty KeywordFontWeightProperty = DependencyProperty.Register(ResourceLookup.aup(249321385), typeof(FontWeight), typeof(KeywordTextBlock), new PropertyMetadata(FontWeights.Normal));
        public static readonly DependencyProperty KeywordFontStyleProperty = DependencyProperty.Register(ResourceLookup.aup(249321361), typeof(FontStyle), typeof(KeywordTextBlock), new PropertyMetadata(FontStyles.Normal));
        public static readonly DependencyProperty HaveTextDecorationsProperty = DependencyProperty.Register(ResourceLookup.aup(249319546), typeof(bool), typeof(KeywordTextBlock), new PropertyMetadata(false));
        /// <summary>
        /// A value of 0 or less leaves the matched text at the block's own font size.
        /// </summary>
        public static readonly DependencyProperty KeywordFontSizeProperty = DependencyProperty.Register(ResourceLookup.aup(249319520), typeof(double), typeof(KeywordTextBlock), new PropertyMetadata(0.0));
        /// <summary>
        /// Written by HighlightKeyword after each pass; binding it one-way to the source reports
        /// the match count.
        /// </summary>
        public static readonly DependencyProperty KeywordCountProperty = DependencyProperty.Register(ResourceLookup.aup(249319498), typeof(int), typeof(KeywordTextBlock), new PropertyMetadata(0));
        /// <summary>
        /// The shared callback acts only on Keyword and highlight text changes, so a change here
        /// takes effect on the next of those.
        /// </summary>
        public static readonly DependencyProperty EnableKeywordClickProperty = DependencyProperty.Register(ResourceLookup.aup(249319479), typeof(bool), typeof(KeywordTextBlock), new PropertyMetadata(false, new PropertyChangedCallback(OnHighlightPropertyChanged)));
        /// <summary>
        /// Bubbles, so a parent can handle clicks from any keyword block inside it.
        /// </summary>
        public static readonly RoutedEvent KeywordClickEvent = EventManager.RegisterRoutedEvent(ResourceLookup.aup(249319454), RoutingStrategy.Bubble, typeof(TS.MvvmLight.Common.Controls.KeywordRoutedEventHandler), typeof(KeywordTextBlock));

        /// <summary>
        /// Hides TextBlock.Text. Setting it through this property triggers highlighting; setting
        /// the base property directly does not.
        /// </summary>
        public string Text
        {
            get
            {
                return (string) GetValue(HighlightTextProperty);
            }
            set
            {
                SetValue(HighlightTextProperty, value);
            }
        }

        public string Keyword
        {
            get
            {
                return (string) GetValue(KeywordProperty);
            }
            set
            {
                SetValue(KeywordProperty, value);
            }
        }

        public Brush KeywordForeground
        {
            get
            {
                return (Brush) GetValue(KeywordForegroundProperty);
            }
            set
            {
                SetValue(KeywordForegroundProperty, value);
            }
        }

        public Brush KeywordBackground
        {
            get
            {
                return (Brush) GetValue(KeywordBackgroundProperty);
            }
            set
            {
                SetValue(KeywordBackgroundProperty, value);
            }
        }

        public FontWeight KeywordFontWeight
        {
            get
            {
                return (FontWeight) GetValue(KeywordFontWeightProperty);
            }
            set
            {
                SetValue(KeywordFontWeightProperty, value);
            }
        }

        public FontStyle KeywordFontStyle
        {
            get
            {
                return (FontStyle) GetValue(KeywordFontStyleProperty);
            }
            set
            {
                SetValue(KeywordFontStyleProperty, value);
            }
        }

        public bool HaveTextDecorations
        {
            get
            {
                return (bool) GetValue(HaveTextDecorationsProperty);
            }
            set
            {
                SetValue(HaveTextDecorationsProperty, value);
            }
        }

        public double KeywordFontSize
        {
            get
            {
                return (double) GetValue(KeywordFontSizeProperty);
            }
            set
            {
                SetValue(KeywordFontSizeProperty, value);
            }
        }

        public int KeywordCount
        {
            get
            {
                return (int) GetValue(KeywordCountProperty);
            }
            set
            {
                SetValue(KeywordCountProperty, value);
            }
        }

        public bool EnableKeywordClick
        {
            get
            {
                return (bool) GetValue(EnableKeywordClickProperty);
            }
            set
            {
                SetValue(EnableKeywordClickProperty, value);
            }
        }

        public event TS.MvvmLight.Common.Controls.KeywordRoutedEventHandler KeywordClick
        {
            add
            {
                AddHandler(KeywordClickEvent, value);
            }
            remove
            {
                RemoveHandler(KeywordClickEvent, value);
            }
        }

        private void RaiseKeywordClick(string keyword)
        {
            TS.MvvmLight.Common.Controls.KeywordRoutedEventArgs e = new TS.MvvmLight.Common.Controls.KeywordRoutedEventArgs(KeywordClickEvent, keyword);
            RaiseEvent(e);
        }

        /// <summary>
        /// Keyword changes use the new value directly. Text changes reapply the keyword that is
        /// already set.
        /// </summary>
        private static void OnHighlightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            KeywordTextBlock owner = d as KeywordTextBlock;
            if (e.Property == KeywordProperty)
            {
                owner.ScheduleHighlight(e.NewValue != null ? e.NewValue.ToString() : null);
                return;
            }
            // The cast writes the inherited TextBlock.Text, which rebuilds the inlines. That way
            // the keyword is reapplied to fresh content.
            if (e.Property == HighlightTextProperty)
            {
                ((TextBlock) owner).Text = e.NewValue != null ? e.NewValue.ToString() : null;
                owner.ScheduleHighlight(owner.Keyword);
            }
        }

        /// <summary>
        /// Captures this block and the keyword and queues the work on the dispatcher. Highlighting
        /// then runs after the current property change completes, not inside it. Each change queues
        /// its own pass.
        /// </summary>
        private void ScheduleHighlight(string keyword)
        {
            DispatchState state = new DispatchState();
            state.Owner = this;
            state.Keyword = keyword;
            Dispatcher.InvokeAsync(new Action(state.Run));
        }

        /// <summary>
        /// Walks the text runs and formats each match. Matching is ordinal and case-insensitive, so
        /// "log" matches "Log" and "LOG". The keyword must not be null, because IndexOf throws for
        /// null.
        /// </summary>
        private void HighlightKeyword(string keyword)
        {
            TextRange range;
            TextPointer start;
            for (start = ContentStart; start != null; start = start.GetNextContextPosition(LogicalDirection.Forward))
            {
                if (start.GetPointerContext(LogicalDirection.Forward) == TextPointerContext.Text)
                {
                    string textInRun = start.GetTextInRun(LogicalDirection.Forward);
                    // An empty keyword matches at offset 0 of every run, giving zero-length
                    // ranges.
                    int index = textInRun.IndexOf(keyword, 0, StringComparison.OrdinalIgnoreCase);
                    if (index != -1)
                    {
                        // Offsets count from the start of the run. For the run "backup log" and
                        // keyword "log", index is 7 and the range spans offsets 7 to 10.
                        TextPointer positionAtOffset = start.GetPositionAtOffset(index);
                        TextPointer endPointer = positionAtOffset.GetPositionAtOffset(keyword.Length);
                        range = new TextRange(positionAtOffset, endPointer);
                        range.Select(positionAtOffset, endPointer);
                        highlightedRanges.Add(range);
                        if (EnableKeywordClick)
                        {
                            // If a Hyperlink cannot be built over these positions, the match still
                            // gets the formatting applied below.
                            try
                            {
                                // The null style keeps the default hyperlink look from overriding
                                // the keyword brushes. Tag keeps the text as it appears in the
                                // content, original casing included, and that text is what the
                                // click reports.
                                Hyperlink element = new Hyperlink(positionAtOffset, endPointer) {
                                    Style = null,
                                    Tag = range.Text,
                                    Cursor = Cursors.Hand,
                                    FontWeight = KeywordFontWeight,
                                    Foreground = KeywordForeground
                                };
                                // Removes the hyperlink underline unless decorations are
                                // requested.
                                if (!HaveTextDecorations)
                                {
                                    element.TextDecorations = null;
                                }
                                // The preview press event raises the click as soon as the button
                                // goes down.
                                element.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(OnKeywordMouseDown);
                            }
                            catch
                            {
                            }
                        }
                        range.ApplyPropertyValue(TextElement.ForegroundProperty, KeywordForeground);
                        range.ApplyPropertyValue(TextElement.BackgroundProperty, KeywordBackground);
                        range.ApplyPropertyValue(TextElement.FontWeightProperty, KeywordFontWeight);
                        range.ApplyPropertyValue(TextElement.FontStyleProperty, KeywordFontStyle);
                        if (KeywordFontSize > 0.0)
                        {
                            range.ApplyPropertyValue(TextElement.FontSizeProperty, KeywordFontSize);
                        }
                        // The scan resumes after the match, because wrapping it in a Hyperlink
                        // changes the element structure around the old pointer.
                        start = endPointer.GetNextContextPosition(LogicalDirection.Forward);
                    }
                }
            }
            KeywordCount = highlightedRanges.Count;
        }

        /// <summary>
        /// The Tag set when the link was created carries the matched text.
        /// </summary>
        private void OnKeywordMouseDown(object sender, MouseButtonEventArgs e)
        {
            RaiseKeywordClick(((Hyperlink) sender).Tag.ToString());
        }

        private sealed partial class DispatchState
        {
            public KeywordTextBlock Owner;
            public string Keyword;

            internal void Run()
            {
                Owner.HighlightKeyword(Keyword);
            }
        }
    }
}
