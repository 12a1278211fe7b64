/*
 * A list row that shows a caption, the current value of a property on the bound object and a link
 * arrow. Clicking opens a selection dialog over a collection taken from another property. The
 * three property names are read by name through ClassTools.Resolve in the constructor. That fixes
 * the caption and the collection once, while SelectedItem reads and writes the object live. A
 * confirmed choice is written back to the object, shown in the value label and passed on to the
 * owning list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

using Telveren.Tools;
/*using Telveren.Tools.Cloning;*/
using Telveren;
using Telveren.Gui.Forms.Input;

namespace Telveren.Gui.Controls
{
    /// <summary>
    /// Fundierende Klasse für TelverenListComboBoxItems
    /// </summary>
    [Obsolete("TelverenListComboBox verwenden!")]
    public class TelverenListOldComboBox<T> : TelverenListItem
    {
        //Attribute
        
        /// <summary>
        /// Label mit der Beschreibung der Eigenschaft.
        /// </summary>
        private TelverenLabel keyLabel;
        /// <summary>
        /// Shows the current selection, right-aligned in the space between the caption and the
        /// arrow image.
        /// </summary>
        private TelverenLabel valueLabel;

        /// <summary>
        /// Bild mit dem Link-Pfeil
        /// </summary>
        private TelverenImage image;

        /// <summary>
        /// IEnumerable<T> der verwendet wird zur Auswahl.
        /// </summary>
        private IEnumerable<T> enumerable;

        /// <summary>
        /// PropertyName, welcher in der Klasse angezeigt wird.
        /// </summary>
        private String propertyName;

        /// <summary>
        /// Property welche gesetzt werden soll.
        /// </summary>
        private String selectedProperty;

        /// <summary>
        /// EnumerableProperty, welche angespigelt wird.
        /// </summary>
        private String enumerablePropertyName;

        //Konstruktoren

        /// <summary>
        /// Initialisiert ein ListComboBoxItem.
        /// </summary>
        /// <param name="owner">Owner TelverenList</param>
        /// <param name="obj">Owner Object</param>
        /// <param name="property">Beschreibung</param>
        /// <param name="selectedProperty">Übergebene Property</param>
        /// <param name="enumerablePropertyName">Eigenschaft, in welcher IEnumerable(T) gegeben wird.</param>
        public TelverenListOldComboBox(TelverenList owner, Object obj, String property, String selectedProperty, String enumerablePropertyName)
            : base(owner, obj)
        {
            // The three names must be assigned before the Resolve calls below, because those calls
            // read them through the properties.
            this.PropertyName = property;
            this.EnumerablePropertyName = enumerablePropertyName;
            this.SelectedProperty = selectedProperty;

            // The explicit cast throws if the resolved value does not implement IEnumerable<T>.
            // The collection reference is kept, so a later reassignment of that property on the
            // object is not seen here.
            this.Enumerable = (IEnumerable<T>)ClassTools.Resolve(this.Object, this.EnumerablePropertyName);
            this.Image = new TelverenImage("linkArrow.png", "Resources");
            this.Image.AdaptImageSize();
            // Pins the arrow to the right edge, e.g. item width 600 and image width 40 give x =
            // 560.
            this.Image.Location = new Point(this.Width - this.Image.Width, 0);

            // The value of the caption property must be a string, or the cast throws.
            this.KeyLabel = this.GenerateLabel((String)ClassTools.Resolve(this.Object, this.PropertyName),
                true,
                16);
            // The selected property must not be null at construction, since ToString is called on
            // its value.
            this.ValueLabel = this.GenerateLabel(ClassTools.Resolve(this.Object, this.SelectedProperty).ToString(),
                true,
                16);
            this.KeyLabel.Location = new Point(0, 0);
            // Matching the image height and centring the text vertically puts caption, value and
            // arrow on one row.
            this.KeyLabel.Height = this.Image.Height;
            this.KeyLabel.VerticalAlign = TelverenTextVerticalAlign.Middle;
            this.ValueLabel.Location = new Point(this.KeyLabel.Width, 0);
            // Fills the gap between caption and arrow, e.g. width 600, caption 200 and image 40
            // give a 360-wide label starting at x = 200.
            this.ValueLabel.Size = new Size(this.Width - (this.KeyLabel.Width + this.Image.Width), this.Image.Height);
            this.ValueLabel.HorizontalAlign = TelverenHorizontalAlign.Right;
            this.ValueLabel.ForeColor = Color.FromArgb(7, 112, 176);

            this.Controls.Add(this.Image);
            this.Controls.Add(this.KeyLabel);
            this.Controls.Add(this.ValueLabel);
            this.AutoFit();

            // Both labels and the row itself share one handler, so tapping the text or the
            // background opens the dialog.
            this.KeyLabel.Click += new EventHandler(this.Clicked);
            this.ValueLabel.Click += new EventHandler(this.Clicked);
            this.Click += new EventHandler(this.Clicked);
        }

        /// <summary>
        /// Wert des Property Selected(Typ: IEnumerable))
        /// </summary>
        public T SelectedItem
        {
            // Read from the object on every access and not cached, so outside changes to the
            // property show up here.
            get { return (T)ClassTools.Resolve(this.Object, this.SelectedProperty); }
            set
            {
                // Writes the object first and then refreshes the label. A null value throws on the
                // ToString call, after the write has already happened.
                ClassTools.SetProperty(this.Object, this.SelectedProperty, value);
                this.ValueLabel.Text = value.ToString();
            }
        }

        //Methoden
        
        /// <summary>
        /// Über dieses Event wird ein TelverenComboBoxOptions-Fenster geöffnet, auf dem eine Auswahl getroffen wird.
        /// </summary>
        /// <param name="sender">PPO</param>
        /// <param name="e">EventArgs</param>
        public void Clicked(Object sender, EventArgs e)
        {
            // The dialog gets the collection and the current item. Its result goes through the
            // setter, so both the object and the label are updated.
            this.SelectedItem = TelverenComboBoxOptionsForm.GetValue<T>("Auswahl", this.Enumerable, this.SelectedItem, false);
            // Passes the value now stored on the object to the owning list.
            this.Owner.SelectedItemsValue = this.SelectedItem;
        }

        #region Attribute

        public TelverenLabel KeyLabel
        {
            get
            {
                return this.keyLabel;
            }
            set
            {
                this.keyLabel = value;
            }
        }

        public TelverenLabel ValueLabel
        {
            get
            {
                return this.valueLabel;
            }
            set
            {
                this.valueLabel = value;
            }
        }

        public TelverenImage Image
        {
            get
            {
                return this.image;
            }
            set
            {
                this.image = value;
            }
        }

        /// <summary>
        /// Set once in the constructor and then offered as the choices in Clicked.
        /// </summary>
        public IEnumerable<T> Enumerable
        {
            get
            {
                return this.enumerable;
            }
            set
            {
                this.enumerable = value;
            }
        }

        public string PropertyName
        {
            get
            {
                return this.propertyName;
            }
            set
            {
                this.propertyName = value;
            }
        }

        /// <summary>
        /// Name of the property that SelectedItem reads and writes on the bound object.
        /// </summary>
        public string SelectedProperty
        {
            get
            {
                return this.selectedProperty;
            }
            set
            {
                this.selectedProperty = value;
            }
        }

        public string EnumerablePropertyName
        {
            get
            {
                return this.enumerablePropertyName;
            }
            set
            {
                this.enumerablePropertyName = value;
            }
        }
        #endregion
    }
}
