using System;

using Telveren;

namespace Telveren.Gui.Forms
{
    /// <summary>
    /// Holds a form type and creates the TelverenForm instance only when Form is first read.
    /// </summary>
    public class LazyForm
    {

        public string Ident;
        private Type ml;
        public Type Type { get => ml; set => ml = value; }
        public TelverenForm Form
        {
            get
            {
                // If Load fails, _form stays null, so this getter returns null and every later
                // read tries to create the form again.
                if (_form == null)
                {
                    Load();
                }
                return _form;
            }
            set
            {
                _form = value;
            }
        }
        public TelverenForm _form = null;
        public LazyForm(Type type, string ident)
        {
            Form = null;
            Type = type;
            Ident = ident;
            // Registers this wrapper under its ident; a later LazyForm with the same ident
            // replaces this entry.
            TelverenForm.RegisteredForms[ident] = this;
        }

        public void Load()
        {
            if (_form == null)
            {
                try
                {
                    // Needs a public parameterless constructor on Type; otherwise the exception is
                    // caught below.
                    _form = (TelverenForm)Activator.CreateInstance(Type);
                    if (_form != null)
                        ((IInitializable)_form).Init();
                }
                catch (Exception e)
                {
                    Globals.Logger.LogException(e);
                    // Logs the original exception, then passes it on wrapped in a message that
                    // names the form type.
                    Globals.HandleException(new Exception("Konnte " + Type.Name + " nicht laden.", e), false);
                }
            }
        }


    }
}
