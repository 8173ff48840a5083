/*
 * Runs a popup that starts a batch of automatic dungeon runs for the loaded raiders and shows loot
 * as it arrives. initVariables must be called before Start, which reads the stored run count and
 * dungeon and asks BackendService to begin the runs. The backend's reply opens a dungeon socket.
 * The popup then polls the run state every two seconds, refreshing the selected raider tab's loot,
 * experience and counts. On completion it closes the socket, reloads every loaded raider from the
 * backend and shows the close button. ClosePopup refreshes stash and balance and resets the view.
 */
using System.Collections;
using System.Collections.Generic;
using TelriVik.Core;
using TelriVik.Data;
using TelriVik.GameServices.Models;
using Enums;
using static TelriVik.GameServices.GameManager;
using JetBrains.Annotations;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TelriVik.GameServices
{
	public class AutoRunResultsPopup : MonoBehaviour
	{
		[SerializeField, UsedImplicitly] private TMP_Text _expGainedText;
		[SerializeField, UsedImplicitly] private TMP_Text _totalRuns;
		[SerializeField, UsedImplicitly] private TMP_Text _runsRemaining;
		[SerializeField, UsedImplicitly] private TMP_Text _noLootText;
		[SerializeField, UsedImplicitly] private TMP_Text _stillRunning;
		[SerializeField, UsedImplicitly] private TMP_Text _successfulRuns;
		
		[SerializeField, UsedImplicitly] private Button _closeButton;
		private int _tabNumber = 0;
		public AutorunScrollerController myScroller;

		public void Start()
		{
			_closeButton.gameObject.SetActive(false);
			// Guards against starting the runs twice; ClosePopup clears the flag.
			if (_instantiated)
			{
				return;
			}
			_instantiated = true;
			gameObject.SetActive(true);
			
			StartAutoRuns();
		}

		private bool _instantiated;
		private int _runsCount;
		private EDifficulty _difficulty;
		private DynamicDungeonData _dynamicDungeonData;
		private List<RaiderLootResult> _raiderLootResults = new List<RaiderLootResult>();
        private List<Item> _loot = new List<Item>();
		
		public void initVariables(EDifficulty difficulty, DynamicDungeonData dynamicDungeonData, int runsCount)
		{
			_difficulty = difficulty;
			_dynamicDungeonData = dynamicDungeonData;
			_runsCount = runsCount;
			
			_totalRuns.text = runsCount.ToString();
			_runsRemaining.text = runsCount.ToString();
		}

		private void SetResults(Server.AutoRunGetStateResponse response)
		{
			_raiderLootResults = response.lootResults;
			// Nothing has resulted yet and this is the first time
			if (response.runsRemaining == _runsCount)
			{
				_noLootText.gameObject.SetActive(false);
				_stillRunning.gameObject.SetActive(true);
			}

			// Runs have finished but the selected raider has no items; this indexes the results by
			// _tabNumber, so the response must contain that tab.
			if (response.runsRemaining < _runsCount && _raiderLootResults[_tabNumber].items.Count == 0)
            {
	            _noLootText.gameObject.SetActive(true);
				_stillRunning.gameObject.SetActive(false);
            }

			// Tabs appear only when more than one raider has results, and all three buttons switch
			// together.
			if (_raiderLootResults.Count > 1)
			{
				setTabStatus(true);
			}
			else
			{
				setTabStatus(false);
			}

			// Has some loot results now, set it
			if (_raiderLootResults.Count > 0 && _raiderLootResults[_tabNumber].items.Count > 0)
			{
				_noLootText.gameObject.SetActive(false);
				_stillRunning.gameObject.SetActive(false);
				_loot = _raiderLootResults[_tabNumber].items;
				_expGainedText.text = _raiderLootResults[_tabNumber].experience.ToString();
				_successfulRuns.text = _raiderLootResults[_tabNumber].items.Count.ToString();
				myScroller.SetData(_loot);
			}

			_runsRemaining.text = response.runsRemaining.ToString();
		}
		
		[SerializeField, UsedImplicitly] private Button raider1Tab;
		[SerializeField, UsedImplicitly] private Button raider2Tab;
		[SerializeField, UsedImplicitly] private Button raider3Tab;
		private void setTabStatus(bool tabStatus)
		{
			raider1Tab.gameObject.SetActive(tabStatus);
			raider2Tab.gameObject.SetActive(tabStatus);
			raider3Tab.gameObject.SetActive(tabStatus);

			raider1Tab.interactable = tabStatus;
			raider2Tab.interactable = tabStatus;
			raider3Tab.interactable = tabStatus;
		}

		/// <summary>
		/// tabNumber indexes the latest loot results, so it must be below their count.
		/// </summary>
		public void SetTabNumber(int tabNumber)
		{
			_tabNumber = tabNumber;
			GetResults();
		}

		/// <summary>
		/// Unlike SetResults, this does not require items, so an empty list clears the scroller and
		/// shows 0.
		/// </summary>
		public void GetResults()
		{
				_loot = _raiderLootResults[_tabNumber].items;
				_expGainedText.text = _raiderLootResults[_tabNumber].experience.ToString();
				_successfulRuns.text = _raiderLootResults[_tabNumber].items.Count.ToString();
				myScroller.SetData(_loot);
		}

		// Fire off 1 API call to start all the Auto Runs
		private void StartAutoRuns()
		{
			ServerSharedData serverSharedData = ServiceLocator.Get<ServerSharedData>();

			// Looks the dungeon up again by instanceType in the party or solo dictionary,
			// depending on which list MissionsManager is showing, so the request carries the
			// server's current data.
			DynamicDungeonData tmpDungeonData = MissionsManager.Instance.isDisplayingPartyDungeons
				? serverSharedData.PartyDungeonsDataDic[_dynamicDungeonData.instanceType]
				: serverSharedData.DungeonsDataDic[_dynamicDungeonData.instanceType];

			if (tmpDungeonData == null)
			{
				LogErrorManager.PopUpError("Dungeon not ready yet.");
				return;
			}

			// Heroic is sent only when chosen and the server dungeon has no difficulty set; every
			// other case sends Normal.
			EDifficulty eDifficulty = _difficulty == EDifficulty.Heroic && tmpDungeonData.difficulty == null
				? EDifficulty.Heroic
				: EDifficulty.Normal;

			List<string> tokenIds = new List<string>();
			// Empty raider slots are skipped, and token ids are sent as strings.
			foreach (LoadedRaider raider in PlayerRaiders.LoadedRaiders)
			{
				if (raider != null)
				{
					tokenIds.Add(raider.raiderData.tokenId.ToString());
				}
			}

			// The catch covers only exceptions thrown during the NewAutoRun call itself.
			try
			{
				ServiceLocator.Get<BackendService>().NewAutoRun(tokenIds, _runsCount, tmpDungeonData, eDifficulty,
					PlayerRaiders.ActiveRaider.guildRaider, OpenAutoRunDungeonSocket);
			}
			catch
			{
				LogErrorManager.PopUpError("Problem starting auto runs.");
			}
		}

		private void OpenAutoRunDungeonSocket(string secretJson)
		{
			string tokenIdString = PlayerRaiders.ActiveRaider.raiderData.tokenId.ToString();
			// The secret is stored under the active raider's token id, the same key CloseSockets
			// deletes; the socket receives the secrets array joined with commas.
			PlayerPrefs.SetString($"autoruns-{tokenIdString}",
				secretJson); // Stores the secret for this specific raider's instance
			ServiceLocator.Get<BackendService>().OpenAutoDungeonSocket(
				string.Join(",", JsonUtility.FromJson<DungeonSecret>(secretJson).secrets),
				SetAutoRunDungeons);
		}

		private void SetAutoRunDungeons()
		{
			ServiceLocator.Get<BackendService>().GetAutoDungeonState(UpdateAutoRunResults);
		}

		private void UpdateAutoRunResults(Server.AutoRunGetStateResponse response)
		{
			SetResults(response);
			if (response.completed)
			{
				// When we reached the end of the auto runs lets close the sockets
				CloseSockets();
				// Updates the tokens and any remaining dungeons that were finished
				foreach (LoadedRaider raider in PlayerRaiders.LoadedRaiders)
				{
					if (raider != null)
					{
						ServiceLocator.Get<BackendService>().DownloadRaiderData(
							raider.raiderData.tokenId.ToString(), raiderData =>
							{
								// Each refreshed record becomes a LoadedRaider with the active
								// raider's guild flag and is merged into PlayerRaiders;
								// raidsRemaining is also written onto the existing entry.
								var newRaiderData = JsonUtility.FromJson<RaiderData>(raiderData);
								var newRaider = new LoadedRaider(newRaiderData
									, PlayerRaiders.ActiveRaider.guildRaider
									, LoadedRaider.GetNameForInit());
								PlayerRaiders.UpdateRaiderMetaData(newRaider);
								PlayerRaiders
									.UpdateRaiderInventory(newRaider);
								raider.raiderData.raidsRemaining = newRaiderData.raidsRemaining;
							});
					}
				}

				_closeButton.gameObject.SetActive(true);
				return;
			}

			// Not completed yet, so the popup polls again after two seconds, until a response
			// reports completion or this object is deactivated.
			StartCoroutine(CheckAutoRunResults());
		}

		private IEnumerator CheckAutoRunResults()
		{
			yield return new WaitForSeconds(2f);
			SetAutoRunDungeons();
		}

		private void CloseSockets()
		{
			// The PlayerPrefs key is deleted only while a socket is open.
			if (ServiceLocator.Get<BackendService>().IsSocketOpen())
			{
				string tokenIdString = PlayerRaiders.ActiveRaider.raiderData.tokenId.ToString();
				PlayerPrefs
					.DeleteKey($"autoruns-{tokenIdString}"); // Deletes the autoruns secret so it doesn't use it again
				ServiceLocator.Get<BackendService>()
					.OnDisconnected();
			}
		}

		public void ClosePopup()
		{
			// Stash and balance requests go out before the reset; their callbacks update
			// GameManager.StashCurrency whenever they arrive.
			UpdateBalanceAndStash();
			CloseSockets();
			_raiderLootResults.Clear();
			_loot.Clear();
			myScroller.SetData(_loot);
			_expGainedText.text = "0";
			_successfulRuns.text = "0";
			_noLootText.gameObject.SetActive(false);
			_instantiated = false;
			gameObject.SetActive(false);
			_tabNumber = 0;
			setTabStatus(false);
		}

		private void UpdateBalanceAndStash()
		{
			// Download total things in stash
			ServiceLocator.Get<BackendService>().DownloadStashData(text =>
			{
				GameManager.StashCurrency.Stash = JsonConvert.DeserializeObject<Stash>(text);
				MissionsManager.Instance.UpdateKeysText();
			});
			// Download balance to display results
			ServiceLocator.Get<BackendService>().DownloadBalanceData(text =>
			{
				GameManager.StashCurrency.Balance = JsonConvert.DeserializeObject<Balance>(text);
			});
		}
	}
}
