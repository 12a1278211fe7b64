/*
 * Shows the help as a tree of categories, each rendered as a scrollable list in the main panel,
 * with a switch between a category's text list and its picture. Lists are built once per category
 * name and kept in _HelpLists, so switching back only brings an existing list to the front.
 * Navigation is a stack of category names: OnSwitchTo seeds it from Tag, clicking a category that
 * has children pushes it, and Back pops it until the stack is empty and the form is left.
 * SwitchHelpSection picks the active category and its picture key, which ShowHelpPicture later
 * turns into a resource path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Telveren;
using Telveren.Gui.Controls;
using RENRIDOR.Core.Gui.Help;
using RENRIDOR.Core.Model.Admin;
using Telveren.Core.Data;
using Telveren.Tools;

namespace RENRIDOR.App.Forms.Settings.Sys
{
    public partial class HelpForm : Telveren.Gui.Forms.TelverenMenuForm
    {
        /// <summary>
        /// Source of all categories, used both to look up the category being switched to and to
        /// fill a new list with its children.
        /// </summary>
        private Help _Help = new Help();
        private HelpCategory _ActiveCategory = null;
        /// <summary>
        /// Cache keyed by category name; because a list is reused, callers reset its scroll
        /// position themselves after switching.
        /// </summary>
        private Dictionary<string, TelverenList> _HelpLists = new Dictionary<string, TelverenList>();
        /// <summary>
        /// Holds either the TextMode or the PictureMode instance; helpPictureButton_Click compares
        /// by reference, so only those two objects are meaningful here.
        /// </summary>
        private HelpMode mode;

        public HelpMode Mode
        {
            get { return mode; }
            set { mode = value; }
        }

        private HelpMode textMode;

        public HelpMode TextMode
        {
            get { return textMode; }
            set { textMode = value; }
        }

        private HelpMode pictureMode;

        public HelpMode PictureMode
        {
            get { return pictureMode; }
            set { pictureMode = value; }
        }

        /// <summary>
        /// Top of the stack is the category on screen, and the bottom is the entry category taken
        /// from Tag.
        /// </summary>
        private Stack<string> categories;

        public Stack<string> Categories
        {
            get { return categories; }
            set { categories = value; }
        }

        public class HelpMode
        {
            private string text;

            public string Text
            {
                get { return text; }
                set { text = value; }
            }
        }

        /// <summary>
        /// Picture file name appended to the enlarged-picture resource path; null or empty means
        /// the picture button stays hidden.
        /// </summary>
        private string pictureKey = null;

        public HelpForm()
        {
            InitializeComponent();

            this.BackColor = System.Drawing.Color.FromArgb(234, 234, 234);
            helpPictureButton.Visible = false;
            helpPicture.Visible = false;
            helpPicture.Dock = System.Windows.Forms.DockStyle.Fill;
            helpPicture.SizeMode = Telveren.Gui.Controls.TelverenPictureBox.PictureSizeMode.Shrink;

            Categories = new Stack<string>();
            PictureMode = new HelpMode() { Text = "Bild" };
            TextMode = new HelpMode() { Text = "Text" };

            // Loads the root category so a list is shown and _ActiveCategory is set before the
            // form is first switched to.
            SwitchHelpSection("root");
            KeyPreview = true;
            KeyDown += new System.Windows.Forms.KeyEventHandler(HelpForm_KeyDown);
        }

        public override void OnSwitchTo()
        {
            // Tag must hold a category name; the stack is reset so Back from this category leaves
            // the form.
            string category = (string)Tag;
            Categories.Clear();
            Categories.Push(category);
            SwitchHelpSection(category);
            // The list may be a cached one from an earlier visit, so it is scrolled back to the
            // top.
            GetList(_ActiveCategory.Name).ScrollToPosition(0);
            base.OnSwitchTo();
        }

        /// <summary>
        /// Wechselt den angezeigten Hilfeabschnitt.
        /// </summary>
        private void SwitchHelpSection(string categoryName, string helpPictureKey = null)
        {
            HelpCategory newCategory = _Help.GetCategory(categoryName);

            // An unknown name shows a popup and falls back to the root category.
            if (newCategory == null)
            {
                Telveren.Gui.Forms.Popup.InformationPopup.Show(
                    Globals.Translator._("Hilfe nicht gefunden"),
                    Globals.Translator._("Es konnten keine Hilfeeinträge für ${category} gefunden werden.", new Dictionary<string, object> { { "category", categoryName ?? "#NULL#" } }),
                    this,
                    true,
                    false
                );

                SwitchHelpSection("root");
                return;
            }

            // Switching to the category already shown changes nothing, not even the picture key.
            if (_ActiveCategory != null && _ActiveCategory.Name == categoryName)
            {
                // Die Kategorie ist bereits geladen
                return;
            }

            // The old list is removed before _ActiveCategory changes, because CurrentList looks it
            // up by the active name; the list stays in the cache.
            mainPanel.Controls.Remove(CurrentList());

            _ActiveCategory = newCategory;

            if (!String.IsNullOrEmpty(helpPictureKey))
            {
                pictureKey = helpPictureKey;
                helpPictureButton.Visible = !String.IsNullOrEmpty(pictureKey);
            }
            else
            {
                // The picture comes from the first child only when that child is a leaf; e.g. a
                // first leaf child with DefaultPicture "a.png" sets pictureKey to "a.png" and
                // shows the picture button.
                HelpCategory firstHelpCategory = _ActiveCategory.Children.FirstOrDefault();
                if (firstHelpCategory != null && firstHelpCategory.Children.Count == 0)
                {
                    pictureKey = firstHelpCategory.DefaultPicture;
                    if (pictureKey != null)
                    {
                        if (pictureKey.Contains("touchgesten_collage.png"))
                        {
                            // For any translator language other than "Deutsch" the gesture collage
                            // is replaced by its English file.
                            if (!Globals.Translator.ToString().Equals("Deutsch"))
                            {
                                pictureKey = "touchgesten_collage_en.png";
                            }
                        }
                    }
                }

                helpPictureButton.Visible = !String.IsNullOrEmpty(pictureKey);
            }

            if (String.IsNullOrEmpty(pictureKey))
            {
                helpPicture.ImagePath = null;
            }

            ShowActiveCategory();
        }

        /// <summary>
        /// Zeigt den aktuellen Hilfeabschnitt im Hilfefenster an.
        /// </summary>
        private void ShowActiveCategory()
        {
            // GetList builds the list on first display; it is added to the panel only once.
            TelverenList currentList = GetList(_ActiveCategory.Name);
            if(!mainPanel.Controls.Contains(currentList))
            {
                mainPanel.Controls.Add(currentList);
            }

            // Index 0 puts the list in front of helpPicture, which shares the panel.
            mainPanel.Controls.SetChildIndex(currentList, 0);

            Mode = TextMode;
            // The button always names the mode it switches to, so in text mode it reads as the
            // picture label.
            helpPictureButton.Text = PictureMode.Text;
            helpPicture.Visible = false;
        }

        private void ShowHelpPicture()
        {
            try
            {
                helpPicture.Visible = true;
                // Setting the path can throw, for instance for a missing resource, which the catch
                // turns into a log entry and an error popup.
                helpPicture.ImagePath = "Resources.TestProcedures.Enlarged." + pictureKey;
                helpPicture.Refresh();
                // Brings the picture in front of the category list.
                mainPanel.Controls.SetChildIndex(helpPicture, 0);

                Mode = PictureMode;
                helpPictureButton.Text = TextMode.Text;
            }
            catch(Exception e)
            {
                Globals.Logger.LogException(e);
                Telveren.Gui.Forms.Popup.InformationPopup.ShowError(Globals.Translator._("Hilfe-Fehler"));
                return;
            }
        }

        /// <summary>
        /// Liefert die Liste des aktuell angezeigten Hilfeabschnitts
        /// </summary>
        private TelverenList CurrentList()
        {
            if (_ActiveCategory != null)
            {
                return _HelpLists[_ActiveCategory.Name];
            }
            return null;
        }

        private void OnHelpItemClick(object sender, EventArgs e)
        {
            // Clicks on a label or picture inside a list item are redirected to the item itself,
            // since only the item maps back to its category.
            if (sender is TelverenLabel || sender is TelverenPictureBox)
            {
                sender = ((TelverenControl)sender).Parent;
            }

            HelpCategory category = CurrentList().GetObject((TelverenControl)sender) as HelpCategory;
            // Leaf categories ignore clicks; only categories with children open a deeper level.
            if (category != null && category.Children.Count > 0)
            {
                Categories.Push(category.Name);
                SwitchHelpSection(category.Name);
                GetList(_ActiveCategory.Name).ScrollToPosition(0);
            }
        }

        /// <summary>
        /// Liefert die entsprechende Help Liste 
        /// </summary>
        private TelverenList GetList(string categoryName)
        {
            if (!_HelpLists.ContainsKey(categoryName))
            {
                _HelpLists.Add(categoryName, CreateList(categoryName));
            }
            return _HelpLists[categoryName];
        }

        /// <summary>
        /// Erzeugt die Liste für den Hilfeabschnitt mit der gegebenen Kategorie
        /// </summary>
        private TelverenList CreateList(string categoryName)
        {
            TelverenList list = new TelverenList();
            list.SelectableItems = true;
            list.Dock = System.Windows.Forms.DockStyle.Fill;
            list.Size = new System.Drawing.Size(636, 349);
            // Children are ordered by Pos, then Id; categories with children become clickable
            // items, while leaves become their translated text as wrapped lines.
            foreach (HelpCategory category in _Help.GetCategory(categoryName).Children.OrderBy(c => c.Pos).ThenBy(c => c.Id))
            {
                if (category.Children.Count > 0)
                {
                    CreateContent(list, category);
                }
                else
                {
                    const int fontSize = 16;
                    System.Drawing.Font font = new System.Drawing.Font("Open Sans", fontSize, System.Drawing.FontStyle.Regular);
                    // Lines are wrapped to the list width minus 30 pixels at 16 pt; with the
                    // 636-pixel width set above, that is 606 pixels.
                    ICollection<string> lines = StringTools.Wrap(StringTools.NormalizeLineBreak(Help.Translate(category)), font, list.Width - 30);

                    foreach (string line in lines)
                    {
                        TelverenListLabel listLabel = list.AddLabel(
                            line,
                            false,
                            fontSize,
                            false,
                            null,
                            true
                        );

                        // Text lines are not selectable, so they do not react like category items.
                        listLabel.Selectable = false;
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Erzeugt ein List Item in der gegebenen Liste für die gegebene Kategorie
        /// </summary>
        private void CreateContent(TelverenList list, HelpCategory category)
        {
            // OnHelpItemClick is passed in so clicks on this item reach the form's navigation.
            var listItem = new RENRIDOR.Core.Gui.Controls.TelverenHelpListItem(list, category, OnHelpItemClick);

            // List Item wird hinzugefügt
            list.AddToContent(listItem, category, true);
            list.Items.Add(listItem);
        }

        private void backButton_Click(object sender, EventArgs e)
        {
            // The picture key is cleared so SwitchHelpSection derives it again for the category
            // being returned to.
            pictureKey = null;
            helpPicture.ImagePath = null;
            // Removes the current category; the new top, if any, is the previous one.
            Categories.Pop();

            if (Categories.Count > 0)
            {
                SwitchHelpSection(Categories.Peek());
            }
            else
            {
                // With the entry category popped there is nothing left to go back to, so the base
                // form's Pop(1) is called instead.
                Pop(1);
            }
        }

        private void HelpForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Escape, key value 10 and Return act as Back; B and P toggle the picture.
            if (e.KeyValue == 27 /* Escape */ || e.KeyValue == 10 || e.KeyValue == 13 /* Return */)
                backButton_Click(sender, e);

            if (e.KeyValue == 66 /* B */ || e.KeyValue == 80 /* P */)
                helpPictureButton_Click(sender,e);

            // Every key is marked handled, so with KeyPreview set no key press reaches the focused
            // control.
            e.Handled = true;
        }

        private void helpPictureButton_Click(object sender, EventArgs e)
        {
            // A reference comparison against the PictureMode instance created in the constructor.
            if (Mode == PictureMode)
            {
                ShowActiveCategory();
            }
            else
            {
                ShowHelpPicture();
            }
        }
    }
}
