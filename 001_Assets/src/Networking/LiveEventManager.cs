/*
 * Wraps backend calls for daily live events: creating an event, finding the next one, joining or
 * creating its game session, reading the latest event's leaderboard and adding points to the
 * player's result. Every method is static and reports through a callback instead of a return
 * value, once a coroutine started through Coroutiner finishes. Events are matched by their Date
 * string, which LiveEvent writes as yyyy-MM-dd. Results are tied to events by LiveEventId and to
 * players by PlayerId. SaveLiveEventResult takes the current event id from Session rather than
 * from a parameter.
 */
namespace Networking
{
	using Models;
	using ServerlessBackend;
	using ServerlessBackend.Data;
	using ServerlessBackend.Search;
	using System;
	using System.Linq;

	public class LiveEventManager
	{
		public static void CreateLiveEvent(LiveEvent model, Action<bool> callback)
		{
			// When offline, the call fails at once with false and never touches the backend;
			// GetNextLiveEvent and SaveLiveEventResult follow the same pattern.
			if (ConnectionManager.IsConnected == false)
			{
				callback(false);
				return;
			}

			var eventData = new Data<LiveEvent>();
			// The session type is forced to LiveEvent before saving, so the stored model carries
			// it whatever the caller set.
			model.SessionModel.SessionType = Models.SessionType.LiveEvent;
			eventData.SetItem(model);
			Coroutiner.RunCoroutine(eventData.Save(), () =>
			{
				callback(eventData.LastOpResult.Success);

			});
		}

		public static void GetNextLiveEvent(Action<LiveEvent> callback)
		{
			if (ConnectionManager.IsConnected == false)
			{
				callback(null);
				return;
			}

			var eventData = new Data<LiveEvent>();
			var queryBuilder = eventData.GetQueryBuilder();
			LiveEvent newEvent = new LiveEvent();
			// The fresh LiveEvent only carries today's date in the stored yyyy-MM-dd form. Because
			// that format is fixed width, text order matches date order, so GreaterOrEqual with an
			// ascending sort and one item per page yields the earliest event today or later.
			newEvent.SetDate(DateTime.Now);
			queryBuilder
				.AddCriterion(t => t.Date, SearchOp.GreaterOrEqual, newEvent.Date)
				.AddSorting(t => t.Date, SortOrder.Ascending)
				.AddPagination(new Pagination(0, 1));

			Coroutiner.RunCoroutine(eventData.Find(queryBuilder, true), () =>
			{
				
				// The date carrier is cleared so that a failed or empty search reports null
				// instead.
				newEvent = null;
				if (eventData.LastOpResult.Success && eventData.Result.Count > 0)
				{
					newEvent = eventData.GetResultItems().FirstOrDefault();
				}
				callback(newEvent);
			});
		}

		public static void JoinLiveEvent(LiveEvent model, Action<bool> callback)
		{
			DateTime? date = model.GetDate();
			DateTime dt = date.Value;
			// Joining is allowed only on the event's own calendar day, and both sides are
			// formatted the same way; an event dated tomorrow goes straight to callback(false). If
			// the join fails, a new live event game is created and its outcome is reported
			// instead.
			if (dt.ToShortDateString() == DateTime.Today.ToShortDateString())
			{
				Session.JoinLiveEventGame(
										model,
										joined =>
										{
											if (joined)
											{
												callback(true);
											}
											else
											{
												Session.CreateLiveEventGame(
																		model,
																		created =>
																		{
																			callback(created);
																		});
											}
										});
			}
			else
			{
				callback(false);
			}
		}

		public static void GetLastLiveEventScores(int page, int perPage, Action<System.Collections.Generic.List<LiveEventResult>> callback)
		{
			var eventData = new Data<LiveEvent>();
			var eventQueryBuilder = eventData.GetQueryBuilder();
			eventQueryBuilder.AddPagination(new Pagination(0, 1));
			// A new LiveEvent supplies today's date, so LessOrEqual with a descending sort picks
			// the most recent event on or before today.
			eventQueryBuilder.AddCriterion(t => t.Date, SearchOp.LessOrEqual, new LiveEvent().Date);
			eventQueryBuilder.AddSorting(t => t.Date, SortOrder.Descending);
			Coroutiner.RunCoroutine(
				new System.Collections.IEnumerator[]
				{
					ConnectionManager.WaitUntilConnected(),
					eventData.Find(eventQueryBuilder, true)
				},
				() =>
				{
					// With no event found, the caller gets an empty list rather than null.
					// Otherwise that event's results are fetched with the caller's page and page
					// size, highest Points first.
					var currentEvent = eventData.GetResultItems().FirstOrDefault();
					if (currentEvent == null)
					{
						callback(new System.Collections.Generic.List<LiveEventResult>());
						return;
					}

					var queryData = new Data<LiveEventResult>();
					var query = queryData.GetQueryBuilder();
					query.AddPagination(new Pagination(page, perPage));
					query.AddCriterion(t => t.LiveEventId, SearchOp.Equals, currentEvent._id);
					query.AddSorting(t => t.Points, SortOrder.Descending);

					Coroutiner.RunCoroutine(
						queryData.Find(query, true),
						() =>
						{
							callback(queryData.GetResultItems());
						});
				});
		}

		public static void SaveLiveEventResult(int points, System.Action<bool> callback)
		{
			if (ConnectionManager.IsConnected == false)
			{
				callback(false);
				return;
			}

			var eventData = new Data<LiveEventResult>();
			var queryBuilder = eventData.GetQueryBuilder();
			queryBuilder.AddCriterion(t => t.PlayerId, SearchOp.Equals, ConnectionManager.UserId);
			var liveEventId = Session.GetLiveEventId();
			queryBuilder.AddCriterion(t => t.LiveEventId, SearchOp.Equals, liveEventId);
			Coroutiner.RunCoroutine(
				eventData.Find(queryBuilder, true),
				() =>
				{
					// Result holds Data wrappers, so an existing record for this player and event
					// is reused and saved back in place. If none exists, a new one starting at
					// zero points is built from the current user.
					Data<LiveEventResult> result = null;
					if (eventData.LastOpResult.Success)
					{
						result = eventData.Result.FirstOrDefault();
					}

					if (result == null)
					{
						result = new Data<LiveEventResult>();
						var user = UserManager.GetUser();
						result.SetItem(
							new LiveEventResult()
							{
								Name = user.Properties.Name,
								Nationality = PlayerData.Nationality,
								LiveEventId = liveEventId,
								PlayerId = ConnectionManager.UserId,
								Points = 0
							});
					}
					var item = result.GetItem();
					// Points accumulate: a stored 30 plus points 10 saves 40, while a first save
					// stores just the given points.
					item.Points += points;
					result.SetItem(item);
					Coroutiner.RunCoroutine(
						result.Save(),
						() =>
						{
							callback(result.LastOpResult.Success);
						});
				});
		}
	}
}
