/*
 * Stores one live event as a backend record whose date is kept as a yyyy-MM-dd string, set to
 * today by the constructor. GetDate parses that string back and returns null when it is empty or
 * in another format. The record's key is its _id.
 */
namespace Networking
{
	using Models;
	using ServerlessBackend.Data;
	using System;

	public class LiveEvent : DataBase
	{
		private const string DateFormat = "yyyy-MM-dd";

		public LiveEvent()
		{
			SetDate(DateTime.Now);
			SessionModel = new CreateGameModel();
		}

		public CreateGameModel SessionModel { get; set; }

		public string Date { get; set; }

		public void SetDate(DateTime date)
		{
			Date = date.ToString(DateFormat);
		}

		public DateTime? GetDate()
		{
			DateTime? result = null;
			DateTime dateResult;
			if (string.IsNullOrEmpty(Date) == false && DateTime.TryParseExact(Date, DateFormat, null, System.Globalization.DateTimeStyles.AssumeLocal, out dateResult))
			{
				result = dateResult;
			}

			return result;
		}

		public override object GetKey()
		{
			return _id;
		}
	}
}
