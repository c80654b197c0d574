/*
 * Builds a read-only about page from the software record of the given AppCommon: a title, a
 * version line and a description, five link rows, then the acknowledgement text with its own link.
 * The panel comes from Root, so long text scrolls. Every link row is made by Link, which leaves
 * the row empty when its address is missing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using MELMEVEX_AppCoreResources.Core;
using static BridaLor.Views.ViewParts;

namespace BridaLor.Views
{
    /// <summary>
    /// The product's title, version, description, links and acknowledgement, read from the AppCommon's software.
    /// </summary>
    public class ucAbout : UserControl
    {
        public ucAbout(AppCommon appCommon)
        {
            // Root runs before the null check, so a missing AppCommon or software record still
            // leaves a scrollable view with an empty panel.
            var root = Root(this);
            var software = appCommon?.software;
            if (software == null) return;
            root.Children.Add(new TextBlock { Text = software.LongTitle, FontSize = 16, FontWeight = FontWeights.Bold, Margin = new Thickness(0, 0, 0, 4) });
            root.Children.Add(new TextBlock { Text = "Version " + software.CurrentVersion });
            root.Children.Add(new TextBlock { Text = software.Description, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 6, 0, 6) });
            root.Children.Add(Link("Support", software.HelpDeskLink));
            root.Children.Add(Link("Version history", software.VersionHistoryLink));
            root.Children.Add(Link("Training videos", software.VideoLink));
            root.Children.Add(Link("End user license agreement", software.EndUserLicenseAgreementLink));
            root.Children.Add(Link("Privacy statement", software.PrivacyStatementLink));
            root.Children.Add(new TextBlock { Text = software.SpecialAcknowledgement, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 6, 0, 2) });
            // The acknowledgement link shows its own address as its text.
            root.Children.Add(Link(software.SpecialAcknowledgementLink, software.SpecialAcknowledgementLink));
        }

        private static TextBlock Link(string text, string url)
        {
            var block = new TextBlock { Margin = new Thickness(0, 2, 0, 2) };
            // A null or empty address gives an empty TextBlock that still takes its margin, so the
            // rows below keep their spacing.
            if (string.IsNullOrEmpty(url)) return block;
            var link = new Hyperlink(new Run(text)) { NavigateUri = new Uri(url) };
            // Outside a navigation host a Hyperlink only raises RequestNavigate. This handler
            // passes the absolute URI to Process.Start, which opens it.
            link.RequestNavigate += (sender, e) => System.Diagnostics.Process.Start(e.Uri.AbsoluteUri);
            block.Inlines.Add(link);
            return block;
        }
    }
}
