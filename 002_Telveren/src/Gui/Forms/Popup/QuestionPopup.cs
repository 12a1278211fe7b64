namespace Telveren.Gui.Forms.Popup
{
    /// <summary>
    /// Question over the current screen with up to three answers (an empty text leaves its button
    /// out). Only the first answer counts as yes.
    /// </summary>
    public static class QuestionPopup
    {
        public static bool ShowDialog(string title, string question, string yes, string middle, string no)
        {
            System.Collections.Generic.List<string> answers = new System.Collections.Generic.List<string>();
            foreach (string answer in new string[] { yes, middle, no })
            {
                if (!string.IsNullOrEmpty(answer))
                    answers.Add(answer);
            }
            int pressed = PopupForm.ShowModal("Question", title, question, answers.ToArray());
            return pressed == 0 && !string.IsNullOrEmpty(yes);
        }
    }
}
