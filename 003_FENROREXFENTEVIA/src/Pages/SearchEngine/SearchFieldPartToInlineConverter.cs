/*
 * Turns a list of searchable field parts into WPF inlines, one Span per part wrapping a Run of its
 * text and styled by the part's StyleEnum value. Convert accepts only an IList of
 * SearchableFieldPartString and rebuilds the whole inline list, retrying when enumeration throws.
 * GetStyle maps each enum value to a style looked up in the application resources and cached in
 * static fields shared by all instances. Conversion back is not supported.
 */
namespace FENROREX.FENTEVIA.Pages.SearchEngine
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Documents;

    using NLog;

    public class SearchFieldPartToInlineConverter : IValueConverter
    {
        /// <summary>
        /// One logger shared by every instance; Info records each retry and Warn the final failure.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetLogger("SearchEngine.ViewModel.SearchableFieldConverter");

        #region cached styles

        private static Style _customerNameStyle;

        private static Style _defectIdStyle;

        private static Style _highLightedStyle;

        private static Style _standardNameStyle;

        private static Style _tagsStyle;

        private static Style _highLightedTagsStyle;

        /// <summary>
        /// Each accessor looks its key up in Application.Current.Resources on first use; a missing
        /// key or a non-Style resource gives null, which is not cached, so the lookup repeats on
        /// later calls.
        /// </summary>
        private static Style CustomerNameStyle
            =>
                _customerNameStyle
                ??
                (_customerNameStyle =
                     Application.Current.Resources["Fenrorex.FENTEVIA.SearchEngine.Text.CustomerName"] as Style);

        private static Style DefectIdStyle
            => _defectIdStyle ?? (_defectIdStyle = Application.Current.Resources["Fenrorex.FENTEVIA.SearchEngine.Text.DefectId"] as Style);

        private static Style HighlightedStyle
            => _highLightedStyle ?? (_highLightedStyle = Application.Current.Resources["Fenrorex.FENTEVIA.SearchEngine.Text.Hightlighted"] as Style);

        private static Style HighlightedTagsStyle
            => _highLightedTagsStyle ?? (_highLightedTagsStyle = Application.Current.Resources["Fenrorex.FENTEVIA.SearchEngine.Text.HightlightedTags"] as Style);

        private static Style StandardNameStyle
            =>
                _standardNameStyle
                ?? (_standardNameStyle = Application.Current.Resources["Fenrorex.FENTEVIA.SearchEngine.Text.StandardName"] as Style);

        private static Style TagsStyle => _tagsStyle ?? (_tagsStyle = Application.Current.Resources["Fenrorex.FENTEVIA.SearchEngine.Text.Tags"] as Style);

        #endregion

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any other value, including null, throws NotSupportedException rather than returning
            // an empty result.
            if (!(value is IList<SearchableFieldPartString> partStrings))
            {
                throw new NotSupportedException();
            }

            // somehow we sometimes get an exception that the enumerator was updated (even when state is set to frozen)
            var failCount = 0;
            List<Inline> newSpans = null;
            while (newSpans == null)
            {
                try
                {
                    // The list is recreated on each attempt, so spans from a failed pass are never
                    // carried into the next one.
                    newSpans = new List<Inline>(partStrings.Count);

                    newSpans.AddRange(
                        from part in partStrings
                        select new Span(new Run(part.Value))
                                   {
                                       Style = GetStyle(part.Style)
                                   });
                }
                catch (Exception exception)
                {
                    failCount++;
                    // Resetting to null keeps the while loop running; otherwise the half-filled
                    // list from the failed pass would be returned.
                    newSpans = null;
                    // At most three attempts: failures one and two log and retry, while the third
                    // makes failCount 3, logs a warning and returns null to the binding.
                    if (failCount > 2)
                    {
                        Logger.Warn($"Max error reached on field update! Last: {exception.Message}");
                        return null;
                    }

                    Logger.Info("Collection Changed. Retrying.");
                }
            }

            return newSpans;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private static Style GetStyle(StyleEnum style)
        {
            switch (style)
            {
                case StyleEnum.DefectStandardName:
                    return StandardNameStyle;
                case StyleEnum.DefectCustomerName:
                    return CustomerNameStyle;
                case StyleEnum.DefectTags:
                    return TagsStyle;
                case StyleEnum.HighlightedPart:
                    return HighlightedStyle;
                case StyleEnum.HighlightedTagsPart:
                    return HighlightedTagsStyle;
                case StyleEnum.DefectId:
                    return DefectIdStyle;
            }

            // An enum value with no case above gets a null style, leaving the Span with its
            // default appearance.
            return null;
        }
    }
}
