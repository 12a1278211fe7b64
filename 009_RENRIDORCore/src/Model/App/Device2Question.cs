/*
 * Maps devices to questions through two persistent link tables, one for admin questions and one
 * for customer questions, each keyed by a device and a question id. Only the id is stored; the
 * ViewQuestion property looks up the question from a named DataManager store on every read.
 * Customer links pick the store from the device's own data manager and save a placeholder question
 * when none is found.
 */
using Telveren.Core.Data;
using RENRIDOR.Core.Model.UserDB;
using System;

namespace RENRIDOR.Core.Model.App
{
    [DbTable(Name = "Geraete2AdminQuestions")]
    public class Device2AdminQuestion : PersistentObject
    {
        /// <summary>
        /// Device and QuestionId together form the composite primary key; GeraeteId is matched
        /// against the device's Geraete_Index.
        /// </summary>
        [DbReference(IsPrimaryKey = true, MyField = "GeraeteId", ToField = "Geraete_Index")]
        public Device Device { get; set; }

        [DbColumn(IsPrimaryKey = true)]
        public Int64 QuestionId { get; set; }

        public ViewQuestion ViewQuestion
        {
            get
            {
                // Nothing is cached: each read queries again.
                return DataManager.GetInstance("admin").GetEntityWhere<ViewQuestion>("Id = '" + QuestionId + "'");
            }
            set
            {
                QuestionId = value.Id;
            }
        }
    }

    [DbTable(Name = "Geraete2CustomerQuestions")]
    public class Device2CustomerQuestion : PersistentObject
    {
        [DbReference(IsPrimaryKey = true, MyField = "GeraeteId", ToField = "Geraete_Index")]
        public Device Device { get; set; }

        [DbColumn(IsPrimaryKey = true)]
        public Int64 QuestionId { get; set; }

        public ViewQuestion ViewQuestion
        {
            get
            {
                ViewQuestion cq = null;
                bool user = false;
                // A null device or any name other than "user" falls back to the "app" store.
                if (Device != null && Device.DataManager.Name != null && Device.DataManager.Name.Equals("user"))
                {
                    cq = DataManager.GetInstance("user").GetEntityWhere<ViewQuestion>("Id = '" + QuestionId + "'");
                    user = true;
                }
                else cq = DataManager.GetInstance("app").GetEntityWhere<ViewQuestion>("Id = '" + QuestionId + "'");

                // The placeholder is saved in the same store, so later reads find it instead of
                // creating another.
                if (cq == null)
                {
                    if(user)
                        cq = DataManager.GetInstance("user").Create<ViewQuestion>();
                    else
                        cq = DataManager.GetInstance("app").Create<ViewQuestion>();
                    cq.Id = QuestionId;
                    cq.Name = "gelöscht!";
                    cq.ViewLevel = 3;
                    cq.IsDeleted = true;
                    cq.Save();
                }
                return cq;
            }
            set
            {
                QuestionId = value.Id;
            }
        }
    }
}
