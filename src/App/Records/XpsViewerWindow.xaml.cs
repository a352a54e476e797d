using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Xps.Packaging;

namespace App.Records
{
   public sealed partial class XpsViewerWindow : BaseWindow
   {
      private readonly XpsDocumentBuilder documentBuilder;
      private readonly XpsDocument document;
      private readonly FixedDocument fixedDocument;
      private readonly Alignment orientation;
      private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue("Language"));

      public XpsViewerWindow(string fileName, XpsDocumentBuilder builder, Window owner, Alignment orientation = default(Alignment), bool titleOnly = false)
      {
         Owner = owner;
         InitializeComponent();
         documentBuilder = builder;
         Mouse.OverrideCursor = Cursors.Arrow;
         this.orientation = orientation;
         if (titleOnly)
         {
            Title = builder.GetTitle();
         }
         else
         {
            Title = string.Format("TrainTestInfo.4.s01", builder.GetTitle(), builder.GetPageCount());
         }
         document = new XpsDocument(fileName, FileAccess.Read);
         FixedDocumentSequence sequence = document.GetFixedDocumentSequence();
         fixedDocument = sequence.References[0].GetDocument(false);
         documentViewer.Document = fixedDocument.DocumentPaginator.Source;
      }

      private void SendMailButton_Click(object sender, RoutedEventArgs e)
      {
         new SendMailWindow(documentBuilder)
         {
            Owner = this,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
         }.ShowDialog();
      }

      private void ZoomInButton_Click(object sender, RoutedEventArgs e)
      {
         if (documentViewer.CanIncreaseZoom)
         {
            documentViewer.IncreaseZoom();
         }
      }

      private void ZoomOutButton_Click(object sender, RoutedEventArgs e)
      {
         if (documentViewer.CanDecreaseZoom)
         {
            documentViewer.DecreaseZoom();
         }
      }

      private void FirstPageButton_Click(object sender, RoutedEventArgs e)
      {
         documentViewer.FirstPage();
      }

      private void PreviousPageButton_Click(object sender, RoutedEventArgs e)
      {
         if (documentViewer.CanGoToPreviousPage)
         {
            documentViewer.PreviousPage();
         }
      }

      private void NextPageButton_Click(object sender, RoutedEventArgs e)
      {
         if (documentViewer.CanGoToNextPage)
         {
            documentViewer.NextPage();
         }
      }

      private void LastPageButton_Click(object sender, RoutedEventArgs e)
      {
         documentViewer.LastPage();
      }

      private void GoToPageButton_Click(object sender, RoutedEventArgs e)
      {
         int page;
         int.TryParse(pageNumberTextBox.Text, out page);
         if (page > 0)
         {
            documentViewer.GoToPage(page);
         }
      }

      private void FitWidthButton_Click(object sender, RoutedEventArgs e)
      {
         documentViewer.FitToWidth();
      }

      private void PrintButton_Click(object sender, RoutedEventArgs e)
      {
         try
         {
            PrintDialog dialog = new PrintDialog
            {
               MinPage = 1,
               MaxPage = 9999,
               UserPageRangeEnabled = true,
            };
            if (dialog.ShowDialog().GetValueOrDefault())
            {
               DocumentPaginator paginator = fixedDocument.DocumentPaginator;
               if (dialog.PageRangeSelection == PageRangeSelection.UserPages)
               {
                  paginator = new PageRangePaginator(fixedDocument.DocumentPaginator, dialog.PageRange);
               }
               dialog.PrintTicket.PageOrientation = orientation == Alignment.Landscape ? System.Printing.PageOrientation.Landscape : System.Printing.PageOrientation.Portrait;
               dialog.PrintDocument(paginator, documentBuilder.GetTitle());
            }
         }
         catch (Exception ex)
         {
            DialogService.ShowMessage(this, strings.Localize("Velsavex.DBToDoubleBookingSR.ni144"), ex.Message, MessageIcon.Error);
         }
      }

      private void OnePageButton_Click(object sender, RoutedEventArgs e)
      {
         documentViewer.FitToMaxPagesAcross(1);
      }

      private void TwoPagesButton_Click(object sender, RoutedEventArgs e)
      {
         documentViewer.FitToMaxPagesAcross(2);
      }

      private void Window_Unloaded(object sender, RoutedEventArgs e)
      {
         if (document != null)
         {
            document.Close();
         }
      }
   }
}
