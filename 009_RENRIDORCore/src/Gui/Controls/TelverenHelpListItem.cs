using Telveren;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static Telveren.Globals;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;
using Telveren.Tools;
using RENRIDOR.Core.Gui.Help;
using RENRIDOR.Core.Model.Admin;
using RENRIDOR.Core.Gui;
using Telveren.Setting;

namespace RENRIDOR.Core.Gui.Controls
{
   /// <summary>
   /// Row for one HelpCategory. A category with children gets an icon and an arrow and stays
   /// selectable. A leaf shows only its wrapped text and cannot be selected.
   /// </summary>
   public class TelverenHelpListItem : TelverenListItem
   {
      /// <summary>
      /// the element linked to this item
      /// </summary>
      private HelpCategory _HelpCategory;

      // UI elements
      private TelverenLabel NameLabel { get; set; }
      private TelverenPictureBox Icon { get; set; }
      private TelverenPictureBox Butt { get; set; }

      //this handler is triggered when item is selected. Used to pass event to child categories that will use this handler 
      //to raise parent event or add a new category to a list a given order:
      private EventHandler OnClickHandler = null;
      private System.ComponentModel.IContainer components = null;

      private static Color _IconTransparentColor = Color.FromArgb(204, 204, 204);
      private static Color _ButtTransparentColor = Color.FromArgb(236, 236, 236);

      public TelverenHelpListItem(TelverenList owner, HelpCategory category, EventHandler onClickHandler) :
         base(owner, category)
      {
         InitializeComponent();

         // subcribe for item select events
         OnClickHandler = onClickHandler;
         // subcribe for item selected
         Click += new EventHandler(l_OnClick);

         MouseDown += l_OnMouseDown;

         _HelpCategory = category;
         #region UI
         NameLabel = GenerateLabel(Help.Help.Translate(category));
         NameLabel.Name = "HLP";
         NameLabel.HorizontalAlign = TelverenHorizontalAlign.Left;
         NameLabel.ControlAlign = TelverenHorizontalAlign.Left;
         NameLabel.Click += l_OnClick;
         NameLabel.MouseDown += l_OnMouseDown;
         NameLabel.AutoSize = true;

         if (_HelpCategory.Children.Count > 0)
         {
            Icon = new TelverenPictureBox();
            Icon.ImagePath = "Resources.Icons.hilfeIcon.png";
            Icon.Size = new Size(44, 39);
            Icon.Click += l_OnClick;
            Icon.MouseDown += l_OnMouseDown;

            Icon.TransparentColor = _IconTransparentColor;
            Icon.Transparent = true;

            // The text wraps to the owner width minus the icon and a 4 px margin; the label starts
            // 2 px right of the icon.
            NameLabel.ConvertCrLf(owner.Size.Width - Icon.Size.Width - 4);

            NameLabel.Location = new Point(Icon.Right + 2, 7);

            Butt = new TelverenPictureBox();

            Butt.ImagePath = "Resources.linkArrow.png";

            Butt.Size = new Size(14, 38);
            // Keeps the arrow 24 px in from the row's right edge.
            Butt.Location = new Point(this.Right - 24, Butt.Location.Y);

            Butt.TransparentColor = _ButtTransparentColor;
            Butt.Transparent = true;

            Butt.Click += l_OnClick;
            Butt.MouseDown += l_OnMouseDown;

            Controls.Add(Icon);
            Controls.Add(Butt);

         }
         else
         {
            NameLabel.VerticalAlign = TelverenTextVerticalAlign.Top;
            // A leaf's label spans the owner width minus padding on both sides; AdaptLabelSize
            // then grows it to fit the text.
            NameLabel.Width = Owner.Width - Padding * 2;
            NameLabel.AdaptLabelSize();

            Selectable = false;
         }

         Controls.Add(NameLabel);

         AutoFit();
         #endregion
      }

      /// <summary>
      /// Stores the press position in item coordinates. For a child control, e.X is relative to the
      /// child, so its X is added: a label at X 46 pressed at 10 gives 56.
      /// </summary>
      void l_OnMouseDown(object sender, MouseEventArgs e)
      {
         try
         {
            var control = (Control)sender;

            if (this == control)
            {
               LastXPos = e.X;
            }
            else
            {
               LastXPos = control.Location.X + e.X;
            }
         }
         catch (Exception exc)
         {
            Logger.LogException(exc);
         }
      }

      int LastXPos = 0;

      private void l_OnClick(object sender, EventArgs e)
      {
         try
         {
            // The click is passed on only when a handler exists, the owner allows clicks, and the
            // press lies beyond the non-click strip. With a width of 400 and 10 percent, the press
            // must be at least 40 px in.
            if (OnClickHandler != null && Owner.PerformClickEvent && (Control.MousePosition.X - Location.X >= Globals.NonClickAreaPercent * Width / 100))
            {
               OnClickHandler(sender, e);
            }

         }
         catch (Exception exc)
         {
            Logger.LogException(exc);
         }
      }

      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      }

   }
}
