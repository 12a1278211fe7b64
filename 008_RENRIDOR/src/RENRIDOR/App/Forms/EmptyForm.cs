/*
 * Adds no controls of its own; the designer code only sets fonts and sizes on panels inherited
 * from the base form and sizes the window to hold them.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;
using RENRIDOR.App.Helpers;
using RENRIDOR.Core;
using static Telveren.Globals;

namespace RENRIDOR.App.Forms
{
	/// <summary>
	/// Summary description for EmptyForm.
	/// </summary>
    public class EmptyForm : TelverenForm
    {

        /// <summary>
        /// Designer container, released in Dispose only when disposing is true.
        /// </summary>
        private System.ComponentModel.IContainer components = null;


        #region Constructor, Disposing

        public EmptyForm()
        {
            //
            // Required for Windows Form Designer support
            //

            InitializeComponent();
        }




        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion Constructor, Disposing


        #region Windows Form Designer generated code

        /// <summary>
        /// Inherited panels are resized with layout suspended; footer at y 391 plus height 64 gives
        /// the 455-pixel client height.
        /// </summary>
        private void InitializeComponent()
        {
            this.footerTelverenPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular);
            this.mainPanel.Size = new System.Drawing.Size(800, 339);
            // 
            // footerPanel
            // 
            this.footerPanel.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular);
            this.footerPanel.Size = new System.Drawing.Size(800, 64);
            // 
            // footerTelverenPanel
            // 
            this.footerTelverenPanel.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular);
            this.footerTelverenPanel.Location = new System.Drawing.Point(0, 391);
            this.footerTelverenPanel.Size = new System.Drawing.Size(800, 64);
            // 
            // EmptyForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(800, 455);
            this.Ident = "Empty";
            this.Name = "EmptyForm";
            this.Text = "";
            this.footerTelverenPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion Windows Form Designer generated code
    }
}
