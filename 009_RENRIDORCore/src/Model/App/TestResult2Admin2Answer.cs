/*
 * Stores one chosen answer for one question within a test result. The row's key combines the test
 * result reference with QuestionId, and Answer resolves through the admin data manager.
 * ViewQuestion keeps no object: each read queries the admin store by QuestionId.
 */
using Telveren.Core.Data;
using RENRIDOR.Core.Model.Admin;
using RENRIDOR.Core.Model.UserDB;
/*using RENRIDOR.Core.Globals;*/

namespace RENRIDOR.Core.Model.App
{
	[DbTable(Name = "TestResult2Admin2Answers")]
	public class TestResult2Admin2Answer : PersistentObject
	{
		private TestResult _testResult;
		[DbReference(MyField="testResultId", ToField="Ergebnisse_Index", IsPrimaryKey=true)]
		public TestResult TestResult
		{
			get { return _testResult; }
			set { _testResult = value; }
		}

		private long _questionId;
		[DbColumn(IsPrimaryKey = true)]
		public long QuestionId
		{
			get { return _questionId; }
			set { _questionId = value; }
		}

		private ViewQuestionAnswer _answer;
		[DbReference(MyField="answerId", ToField="id", DataManager="admin")]
		public ViewQuestionAnswer Answer
		{
			get { return _answer; }
			set { _answer = value; }
		}

		public ViewQuestion ViewQuestion
		{
			get { return DataManager.GetInstance("admin").GetEntityWhere<ViewQuestion>("Id = '" + this.QuestionId + "'"); }
			// Only the id is kept, so assigning null throws instead of clearing the link.
			set { this.QuestionId = value.Id; }
		}
	}
}
