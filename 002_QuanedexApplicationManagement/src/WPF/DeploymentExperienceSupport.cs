/*
 * Provides an attached Entries property that, when set on a TextBlock, renders the entry list as
 * inline text. Each entry becomes a Run, and an entry with a Link becomes a clickable Hyperlink
 * that opens that URL through ProcessUtil.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Quanedex.ApplicationManagement.Platform;
using Quanedex.ApplicationManagement.WPF.Models;

namespace Quanedex.ApplicationManagement.WPF
{
    public static class DeploymentExperienceSupport
    {
        public static readonly DependencyProperty EntriesProperty = DependencyProperty.RegisterAttached(
            "Entries", typeof(IEnumerable<DeploymentExperienceEntryModel>), typeof(DeploymentExperienceSupport), new PropertyMetadata(default, EntriesChangedCallback));

        public static void SetEntries(DependencyObject element, IEnumerable<DeploymentExperienceEntryModel> value)
        {
            element.SetValue(EntriesProperty, value);
        }

        public static IEnumerable<DeploymentExperienceEntryModel>? GetEntries(DependencyObject element)
        {
            return (IEnumerable<DeploymentExperienceEntryModel>?)element.GetValue(EntriesProperty);
        }

        /// <summary>
        /// Fires only when the property gets a different value, so entries added to an already
        /// assigned collection are not shown until a new collection is set.
        /// </summary>
        private static void EntriesChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Other element types accept the value but are left unchanged.
            if (d is TextBlock textBlock)
            {
                // The inlines are rebuilt from scratch each time; a null or non-matching value
                // leaves the TextBlock empty.
                textBlock.Inlines.Clear();
                foreach (var item in e.NewValue as IEnumerable<DeploymentExperienceEntryModel> ?? Array.Empty<DeploymentExperienceEntryModel>())
                {
                    var run = new Run(item.Text);
                    if (item.Link is not null)
                    {
                        textBlock.Inlines.Add(new Hyperlink(run)
                        {
                            Command = HyperlinkCommand.Instance,
                            CommandParameter = item.Link,
                        });
                    }
                    else
                    {
                        textBlock.Inlines.Add(run);
                    }
                }
            }
        }

        private class HyperlinkCommand : ICommand
        {
            /// <summary>
            /// One shared stateless instance serves every hyperlink, and the URL comes from
            /// CommandParameter.
            /// </summary>
            public static readonly HyperlinkCommand Instance = new HyperlinkCommand();

            public bool CanExecute(object? parameter)
            {
                return true;
            }

            public void Execute(object? parameter)
            {
                // Parameters that are not strings are ignored.
                if (parameter is string url)
                {
                    ProcessUtil.OpenUrl(url);
                }
            }

            public event EventHandler? CanExecuteChanged;
        }
    }
}
