/*
 * Defines three fixed visual-check modes, each a shared static instance whose Id 1, 2 or 3 selects
 * the matching ViewQuestion level list. Get and All hand out these same instances, and equality
 * compares Id only. For the custom mode, ViewQuestions briefly copies the instance's isUserDB into
 * the static ViewQuestion.isUserDB flag, so that read includes user-database questions, then sets
 * the flag back to false.
 */
using Telveren;
using System;
using System.Collections.Generic;
using static Telveren.Globals;

namespace RENRIDOR.Core.Model.UserDB
{
    public class ViewTestMode
    {
        private static List<ViewTestMode> _all = null;

        public static ViewTestMode Get(int id)
        {
            // Any id other than 1, 2 or 3, including 0 or negatives, falls back to Standard.
            if (id == 1) { return ViewTestMode.Standard; }
            else if (id == 2) { return ViewTestMode.Advanced; }
            else if (id == 3) { return ViewTestMode.Custom; }
            else { return ViewTestMode.Standard; }
        }

        public static List<ViewTestMode> All
        {
            get
            {
                if (_all == null)
                {
                    _all = new List<ViewTestMode>();
                    _all.Add(ViewTestMode.Standard);
                    _all.Add(ViewTestMode.Advanced);
                    _all.Add(ViewTestMode.Custom);
                }
                return _all;
            }
        }

        public static ViewTestMode Standard = new ViewTestMode(1, "Standard Sichtkontrolle");
        public static ViewTestMode Advanced = new ViewTestMode(2, "Erweiterte Sichtkontrolle");
        public static ViewTestMode Custom = new ViewTestMode(3, "Kundenspez. Sichtkontrolle");

        public int Id { get; set; }
        public Int32 MaxLevel { get; set; }
        public String Title { get; set; }
        public Boolean isUserDB = false;

        public ViewTestMode(int id, String title)
        {
            Id = id;
            // MaxLevel mirrors the id; for example, Advanced gets 2.
            MaxLevel = id;
            Title = title;
        }

        public override bool Equals(object obj)
        {
            if (obj is ViewTestMode)
            {
                return Id == ((ViewTestMode)obj).Id;
            }
            else
            {
                return base.Equals(obj);
            }
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override String ToString()
        {
            return Globals.Translator.Translate(Title);
        }

        public List<ViewQuestion> ViewQuestions
        {
            get
            {
                // An Id outside 1 to 3 returns this empty list.
                List<ViewQuestion> result = new List<ViewQuestion>();
                if (Id == 1) { result = ViewQuestion.Standard; }
                else if (Id == 2) { result = ViewQuestion.Advanced; }
                else if (Id == 3) {
                  // The static flag is shared by all callers, so it is set only for this one read
                  // of Custom and cleared right after.
                  ViewQuestion.isUserDB = isUserDB;
                  result = ViewQuestion.Custom; 
                  ViewQuestion.isUserDB = false;
                }
                return result;
            }
        }
    }
}
