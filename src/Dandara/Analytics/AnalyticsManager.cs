/*
 * Records gameplay events along two routes. The older route wraps each sendable record with a
 * snapshot of the player into a list that is saved through SaveManager, then posts that list to a
 * server in chunks from a coroutine. The newer route turns death, story and powerup events
 * straight into Unity Analytics custom events. OnEnable attaches the handlers to scene transition,
 * story unlock, powerup unlock and player death, and OnDisable detaches them. While a post is in
 * flight the buffer is locked, so new records wait in OnSendablesUnlocked and are added when the
 * post finishes.
 */
#define ANALYTICS

using System;
using System.Collections;
using System.Collections.Generic;
using Dandara.Cheat;
using Rewired;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;

namespace Dandara.Analytics
{					 
	public class AnalyticsManager : PersistentSingleton<AnalyticsManager>
	{
		/// <summary>
		/// The Sendables buffer is NOT READ_ONLY,
		/// because if it reaches its capacity we would stop receiving information.
		/// </summary>
		private const string sendablesSaveID = "analyticsBuffer";
		private UserInfo    currentUser     = null;
		private static int livesWhenEnteredRoom = 0;

		

		/// <summary>
		/// OnTransitionMiddle writes this on each transition and OnPlayerDie reads it as the room
		/// of a death. It stays empty until the first transition.
		/// </summary>
		private string      currentSceneName = String.Empty;


        // How tho count numbers of things
        private InfoCounter _infoNumbers = null;
        /// <summary>
        /// The counter is created and loaded on first access, so callers that run before Start
        /// still get a loaded counter. Start later replaces it with a freshly loaded one.
        /// </summary>
        internal InfoCounter InfoNumbers
		{
			get
			{
				if (_infoNumbers == null)
				{
					_infoNumbers = new InfoCounter();
					_infoNumbers.Load();
				}
				return _infoNumbers;
			}
		}


		[SerializeField]
		public bool doesActuallySaveAndSend = false;
		[SerializeField]
		public int  chunkOfSendablesSize    = 500;
		[SerializeField]
		public int  sizeOfSendablesBuffer   = 5000;
        private List<GeneralInfo> _sendablesBuffer = null;
        /// <summary>
        /// The buffer is loaded from the save on first access, so code that uses it before Start
        /// still sees the saved records.
        /// </summary>
        private List<GeneralInfo> SendablesBuffer
		{
			get
			{
				if (_sendablesBuffer == null)
				{
					LoadSendables();
				}
				return _sendablesBuffer;
			}
		}

		/// <summary>
		/// Start reloads both the counter and the buffer, replacing anything the lazy properties
		/// built earlier.
		/// </summary>
		private void Start()
		{
			currentUser = GetUserInfo();
			_infoNumbers = new InfoCounter();
			_infoNumbers.Load();

			LoadSendables();
		}
		
		public void OnEnable()
		{
			AnalyticsManager.livesWhenEnteredRoom = -1;
			
			// Adding Listeners
			ScreenTransitionManager.OnTransitionBlackScreen += OnTransitionMiddle;
			// Both singletons must already exist when this component is enabled, because their
			// events are subscribed here.
			PersistentSingleton<StoryManager>.instance.OnEventUnlocked += OnEventUnlocked;
			PersistentSingleton<PowerupManager>.instance.onPowerupUnlock += OnPowerupGet;
			// The death handler is attached only if a player exists at enable time. A player that
			// appears later is not watched until the component is enabled again.
			if (GameManager.instance && GameManager.instance.GetPlayer())
				GameManager.instance.GetPlayer().Health.OnDie += OnPlayerDie;


		}
		
		/// <summary>
		/// This mirrors OnEnable, so the same singletons and the player must still exist when the
		/// component is disabled.
		/// </summary>
		public void OnDisable()
		{
			// Removing Listeners
			ScreenTransitionManager.OnTransitionBlackScreen -= OnTransitionMiddle;
			PersistentSingleton<StoryManager>.instance.OnEventUnlocked -= OnEventUnlocked;
			PersistentSingleton<PowerupManager>.instance.onPowerupUnlock -= OnPowerupGet;
			if (GameManager.instance && GameManager.instance.GetPlayer())
				GameManager.instance.GetPlayer().Health.OnDie -= OnPlayerDie;
		}

		public static void OnSocial(string socialNetwork, string socialAction)
		{
			if (!AnalyticsManager.instance)
				return;
		}
		
		public static void OnHomePageVisited(string where)
		{			
			if (!AnalyticsManager.instance)
				return;
		}
		
		public static void OnCredits()
		{
			if (!AnalyticsManager.instance)
				return;
		}

		private UserInfo GetUserInfo()
		{
			// A new UserInfo is built on each call, and PostSendablesAsync calls this rather than
			// reading currentUser.
			return new UserInfo()
			{
				device_uid = SystemInfo.deviceUniqueIdentifier,
				slot_id = "slot_id"
			};
		}

		private PlayInfo GetPlayInfo()
		{
			// This needs GameManager.instance and a live player. The datetime field uses the ISO
			// 8601 round-trip "o" format.
			PlayerController player = GameManager.instance.GetPlayer();

			return new PlayInfo()
			{
				positionObj   = SerializableVector3.FromVector3(player.transform.position),
				ammo      = player.Gun.ammo,
				health    = player.Health.GetCurrentHealth(),
				maxHealth = player.Health.GetMaxHealth(),
				money     = player.GetCurrentMoney(),
				datetime  = DateTime.Now.ToString("o"),
				play_time = GameManager.instance.GetCurrentTimePlayed(),
				app_version = Application.version,
			};
		}

		private void SaveSendables()
		{
			// The whole buffer is written under sendablesSaveID after every add and every
			// deletion, so a restart resumes with the records not yet sent.
			PersistentSingleton<SaveManager>.instance.Set(sendablesSaveID, SendablesBuffer, false);
		}

		private void LoadSendables()
		{
            Debug.Log("Loading sendables!");
            // A null result from the save becomes an empty list. That list's capacity,
            // sizeOfSendablesBuffer, then becomes the cap used by AddToBuffer.
            _sendablesBuffer = (List<GeneralInfo>)PersistentSingleton<SaveManager>.instance.Get(sendablesSaveID);
			if (_sendablesBuffer == null)
			{
				_sendablesBuffer = new List<GeneralInfo>(sizeOfSendablesBuffer);
			}
            foreach (GeneralInfo item in _sendablesBuffer)
            {
                Debug.Log("Loaded sendable:" + item.ToString());
            }
        }

		/// <summary>
		/// While the buffer is locked, PrepareToSendLater chains adds onto this delegate instead of
		/// changing the list. As a result, the RemoveRange(0, n) in DeleteUsedChunk still removes
		/// exactly the records that were posted.
		/// </summary>
		private delegate void DelOnSendablesUnlocked();
		private                 DelOnSendablesUnlocked OnSendablesUnlocked;
		private bool sendablesLocked = false;
		private void LockSendables()
		{
			sendablesLocked = true;
		}

		/// <summary>
		/// Each queued add runs once, in the order it was queued, and then the delegate is cleared.
		/// When the buffer is not locked this does nothing, so the queue cannot fire twice.
		/// </summary>
		private void UnlockSendables()
		{
			if (!sendablesLocked)
				return;
			
			sendablesLocked = false;
			if (OnSendablesUnlocked != null)
			{
				OnSendablesUnlocked();
				OnSendablesUnlocked = null;
			}
		}

		public int GetNumber(Type type)
		{
			return InfoNumbers.CountAndGet(type);
		}
		/// <summary>
		/// This uses the same counter that numbers feedback in PrepareToSendFeedbackLater.
		/// </summary>
		public int GetFeedbackNumber()
		{
			return GetNumber(typeof(FeedbackInfo));
		}


        [Obsolete("Legacy to keep the old code working if we need. Use Unity Analytics functions.")]
		public void PrepareToSendFeedbackLater(FeedbackType feedback, string text)
		{
            Debug.Log("Sending feedback " + feedback.ToString() + " -> " + text); 
			PrepareToSendLater(new FeedbackInfo()
			{
				feedback_number = InfoNumbers.CountAndGet(typeof(FeedbackInfo)),
				feedback_text   = text,
				feedback_value  = feedback.ToString(),
				room            = SceneManager.GetActiveScene().name
			});
		}

		/// <summary>
		/// All three conditions must hold: the component is enabled, the switch is on, and the game
		/// is not in cheat mode. This gates both buffering and posting.
		/// </summary>
		private bool ShouldWork()
		{
			return this.enabled && doesActuallySaveAndSend && !CheatMode.IsInCheatMode;
		}

        [Obsolete("Legacy to keep the old code working if we need. Use Unity Analytics functions.")]
        public void PrepareToSendLater(ISendableInfo toSend)
		{
            if (!ShouldWork())
				return;

			// The player's state is captured here at event time, so an add deferred by the lock
			// still carries the state from when the event happened.
			GeneralInfo info = new GeneralInfo(GetPlayInfo(), toSend);

			if (!sendablesLocked)
			{
				AddToBuffer(info);
			}
			else
			{
				OnSendablesUnlocked += () => 
				{
					AddToBuffer(info);
				};
			}
		}

		private void AddToBuffer(GeneralInfo toSend)
		{
			Debug.LogFormat("[ANALYTICS] Preparing a {0} to send later!", toSend.postParameterName);
			// Records beyond the cap are dropped without a save. For example, with capacity 5000
			// and 5000 records stored, the next record is discarded.
			if (SendablesBuffer.Count < SendablesBuffer.Capacity)
			{
				SendablesBuffer.Add(toSend);
				SaveSendables();
			}
		}

		void OnPostSuccess(ServerCommunication.ServerResult result)
		{
			Debug.LogWarning("Received POST result!");
			foreach (string d in result.debug)
			{
				Debug.Log("Debug: " + d);
			}
			foreach (string e in result.error)
			{
				Debug.Log("Error: " + e);
			}

			Debug.Log("Output: " + result.output);
		}

		/// <summary>
		/// A null result means no parsed server reply, so only the transport message is logged.
		/// </summary>
		void OnPostError(string ajaxErrorMessage, ServerCommunication.ServerResult result)
		{
			if (result != null)
			{
				foreach (string e in result.error)
				{
					Debug.LogError("Error: " + e);
				}
				foreach (string d in result.debug)
				{
					Debug.LogWarning("Debug: " + d);
				}
			}
			else
			{
				Debug.LogError("Ajax error: " + ajaxErrorMessage);
			}
		}

		public void PostAllSendables()
		{
			// An empty buffer or ShouldWork returning false stops the coroutine from starting at
			// all.
			if (SendablesBuffer.Count <= 0 || !ShouldWork())
			{
				Debug.Log("Nothing to send.");
				return;
			}
			StartCoroutine(PostAllSendablesOneChunkAtATime());
		}

		/// <summary>
		/// Chunks are posted one at a time until the buffer is empty or a post fails. For example,
		/// 1200 records with chunk size 500 are sent as 500, 500 and 200.
		/// </summary>
		IEnumerator PostAllSendablesOneChunkAtATime()
		{
			bool returnedError = false;
			while (!returnedError && SendablesBuffer.Count > 0)
			{
				// GetNextFromChunk is lazy. PostSendablesAsync copies it into a List before
				// sending, so the later RemoveRange cannot disturb the enumeration.
				yield return PostSendablesAsync(GetNextFromChunk(chunkOfSendablesSize), new ServerCommunication.DelTreatServerResult(result =>
					{
						DeleteUsedChunk(chunkOfSendablesSize);
						OnPostSuccess(result);
					}), new ServerCommunication.DelTreatRequest((errorMessage, result) =>
					{
						// Setting the flag ends the loop, leaving this chunk and the rest in the
						// buffer for a later PostAllSendables.
						returnedError = true;
						OnPostError(errorMessage, result);
					})
				);
			}
			Debug.Log("Coroutine to send ended!");
		}

		private IEnumerator PostSendablesAsync(IEnumerable<GeneralInfo> sendables, ServerCommunication.DelTreatServerResult onSuccess, ServerCommunication.DelTreatRequest onError)
		{
			// The buffer is locked around the request, so records arriving during the yield are
			// queued instead of shifting the items being sent.
			LockSendables();
			yield return ServerCommunication.TestServerAndSend(GetUserInfo(), new List<GeneralInfo>(sendables), onSuccess, onError);
			UnlockSendables();
		}

		/// <summary>
		/// Yields up to amount items from the start of the buffer, the chunk DeleteUsedChunk removes.
		/// </summary>
		IEnumerable<GeneralInfo> GetNextFromChunk(int amount)
		{
			int i = 0;
			foreach (GeneralInfo data in SendablesBuffer)
			{
				yield return data;
				i++;
				if (i >= amount)
				{
					break;
				}
			}
		}

		/// <summary>
		/// With 200 records left and an amount of 500 the list is cleared. With 700 records the
		/// first 500 are removed and 200 remain. The buffer is saved in both cases.
		/// </summary>
		private void DeleteUsedChunk(int amount)
		{
			if (SendablesBuffer.Count <= amount)
			{
				SendablesBuffer.Clear();
				SaveSendables();
			}
			else
			{
				SendablesBuffer.RemoveRange(0, amount);
				SaveSendables();
			}
		}


        // Unity Analytics
        //

        // Player
        private PlayerController _player = null;
		/// <summary>
		/// The first non-null player found is cached, and GameManager is queried again only while
		/// nothing is cached.
		/// </summary>
		private PlayerController Player
		{
			get
			{
				if (_player == null && GameManager.instance != null)
				{
                    _player = GameManager.instance.GetPlayer();
                }
				return _player;
			}
		}
		/// <summary>
		/// The level is 0 when no PowerupManager exists.
		/// </summary>
		private int GetPlayerLevel()
		{
			if (PowerupManager.instance)
				return PowerupManager.instance.GetCurrentPlayerLevel();
			return 0;
		}

		/// <summary>
		/// The -1 result is passed on unchanged as the seconds value of Death and Story events.
		/// </summary>
		private float GetSecondsSinceGameStart()
		{
			if (GameManager.instance == null)
				return -1;  // If that's the case we have a big problem
			return GameManager.instance.GetCurrentTimePlayedFloat();
		}

        //
        // Events

        // Default events
        public static string UIEvent = "UI";
        public static string gameplayEvent = "Gameplay";

        // Dandara events
        public enum CustomEvent
		{
			/// <summary>
			/// Each member's name, through ToString in SendFeedback, is the event name sent to
			/// Unity Analytics.
			/// </summary>
			Death,
			Story
		};

		/// <summary>
		/// This reads Player, so GameManager must still hold the player when the death fires. The
		/// position sent is the world x and y.
		/// </summary>
		private void OnPlayerDie(HealthEffectType type, IHealthContainer health)
		{
            // currentSceneName holds the scene chosen at the last transition, so the death is reported
            // for the room it happened in.
            SendDeathFeedback(currentSceneName,
                GetPlayerLevel(),
                Player.Health.GetMaxHealth(),
                Player.Gun.maxAmmo,
                Player.transform.position.x,
                Player.transform.position.y,
                GetSecondsSinceGameStart());
		}
		private void OnTransitionMiddle(string nextSceneName)
		{
            // Stores the destination scene; it is read later as the current room.
            currentSceneName = nextSceneName;
        }
        /// <summary>
        /// The StoryEvent's name is sent under the id key.
        /// </summary>
        public void OnEventUnlocked(StoryEvent eventID)
        {
		    SendStoryFeedback(eventID.ToString(),
                GetPlayerLevel(),
                Player.Health.GetCurrentHealth(),
                Player.Health.GetMaxHealth(),
                Player.Gun.ammo,
                Player.Gun.maxAmmo,
                GetSecondsSinceGameStart());
        }
        public void OnPowerupGet(StoryEvent powerUpType, int alreadyGottenPowerups)
        {
            // A count of exactly 1 sends nothing. Any other count sends a Story event with the
            // powerup's name as its id.
            if (alreadyGottenPowerups == 1)
                return;                     // Actually every powerup will teach you something

			SendStoryFeedback(powerUpType.ToString(),
                GetPlayerLevel(),
                Player.Health.GetCurrentHealth(),
                Player.Health.GetMaxHealth(),
                Player.Gun.ammo,
                Player.Gun.maxAmmo,
                GetSecondsSinceGameStart());
        }

        public AnalyticsResult SendDeathFeedback(string room,
            int level,
            float maxLife, float maxAmmo,
            float posX, float posY,
            float seconds)
        {

			Debug.LogFormat("Sending death feedback {0} {1} {2} {3} {4} {5} {6}",
                room, level, maxLife, maxAmmo, posX, posY, seconds);

            // The keys here are the parameter names the Death event carries, and the app version
            // is always added first.
            Dictionary<string, object> _dict = new Dictionary<string, object>();
            _dict.Add("version", Application.version);
            _dict.Add("room", room);
            _dict.Add("level", level);
            _dict.Add("maxLife", maxLife);
            _dict.Add("maxAmmo", maxAmmo);
            _dict.Add("posX", posX);
            _dict.Add("posY", posY);
            _dict.Add("seconds", seconds);

            return SendFeedback(CustomEvent.Death, _dict);
        }
        public AnalyticsResult SendStoryFeedback(string storyID,    // StoryEvent type
            int level,
            float life, float maxLife,
            float ammo, float maxAmmo,
            float seconds)
        {

            Debug.LogErrorFormat("Sending story feedback {0} {1} {2} {3} {4} {5} {6}",
                storyID, level, life, maxLife, ammo, maxAmmo, seconds);

            Dictionary<string, object> _dict = new Dictionary<string, object>();
            _dict.Add("version", Application.version);
            _dict.Add("id", storyID);
            _dict.Add("level", level);
            _dict.Add("life", life);
            _dict.Add("maxLife", maxLife);
            _dict.Add("ammo", ammo);
            _dict.Add("maxAmmo", maxAmmo);
            _dict.Add("seconds", seconds);
            
            return SendFeedback(CustomEvent.Story, _dict);
        }
        /// <summary>
        /// The event goes straight to Unity Analytics, bypassing both ShouldWork and the buffer,
        /// and the AnalyticsResult is returned to the caller.
        /// </summary>
        public AnalyticsResult SendFeedback(CustomEvent feedback, System.Collections.Generic.IDictionary<string, object> dict)
        {
            return UnityEngine.Analytics.Analytics.CustomEvent(feedback.ToString(), dict);
        }
    }
}
