/*
 * Shows RTF content in a text box and prints it: Load fills the box from a stream, and the print
 * button prints the box's document after a print dialog, reporting any failure in a message box
 * instead of throwing.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Quanedex.ApplicationManagement.WPF
{
    public partial class RtfViewer
    {
        public RtfViewer()
        {
            InitializeComponent();
        }

        public void Load(Stream stream)
        {
            // Reads the stream as RTF into the box's current selection, replacing that selection's
            // content.
            Box.Selection.Load(stream, DataFormats.Rtf);
        }

        private void Print_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var dialog = new PrintDialog();
                if (dialog.ShowDialog() == true)
                {
                    dialog.PrintDocument(((IDocumentPaginatorSource) Box.Document).DocumentPaginator, "Dokument");
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show("Das Dokument konnte nicht gedruckt werden: " + exception.Message, "Fehler",
                    MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
    }
}
