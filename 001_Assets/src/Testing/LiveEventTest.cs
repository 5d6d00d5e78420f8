/*
 * Once connected, creates a sample live event dated five days in the past. It then fetches the
 * next live event and joins it, logging each result.
 */
using System;
using System.Collections.Generic;
using Networking;
using UnityEngine;

namespace Testing
{
	public class LiveEventTest : MonoBehaviour
	{
		#region Instance variables
		bool savedEvent;
		#endregion

		#region Monobehaviour Lifecycle
		void Start()
		{

		}

		void Update()
		{
			// savedEvent is set before the asynchronous calls so later frames don't create a
			// second event.
			if(!savedEvent && ConnectionManager.IsConnected)
			{
				savedEvent = true;
				LiveEvent ev = new LiveEvent
				{
					SessionModel = new CreateGameModel
					{
						Division = 1,
						GameType = GameType.RegularRace,
						NumberOfLaps = 1,
						NumberOfPlayers = 3,
						Penalties = true,
						Region = 1,
						Tracks = new List<RaceTrack>
						{
							RaceTrack.AUSTRALIA_GRAND_PRIX_MELBOURNE
						}
					}
				};
				ev.SetDate(DateTime.UtcNow.AddDays(-5));

				LiveEventManager.CreateLiveEvent(ev, delegate(bool saved)
					{
						Debug.Log("Saved: " + saved);

						LiveEventManager.GetNextLiveEvent(delegate (LiveEvent item) {

							// A null result means no next event came back; only a non-null one is
							// joined.
							if (item == null)
							{
								Debug.Log("NULL ITEM");
							}
							else
							{
								Debug.Log("Next event date: " + item.Date);

								LiveEventManager.JoinLiveEvent(item, delegate (bool joined)
									{
										Debug.Log("Joined live event room: " + joined);
									}
								);
							}
						});
					}
				);
			}
		}
		#endregion
	}
}
