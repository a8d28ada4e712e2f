/*
 * Shows a local top-score table and runs arcade-style name entry for a new high score. Rankings
 * are read from StorageManager as JSON wrapped in LeaderboardData and held in the rankings field.
 * They are drawn into two multi-line Text fields, one for names and one for scores, with one row
 * per slot, and written back through SaveRankings. TurnOn either just shows the table or calls
 * SubmitEndlessModeScore, which inserts the score and, on a new record, turns on the per-frame
 * name entry handled in Update. The chosen name is written into the inserted entry only when the
 * player confirms on the submit button; then the table is saved and reloaded, and menu navigation
 * turns back on.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;

namespace NordeNex
{
    public class LeaderboardManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; holds the most recently awakened instance.
        /// </summary>
        public static LeaderboardManager Instance;

        public Text textName;
        public Text textScore;

        public MenuNavigation menuNavigation;

        public CanvasGroup canvasGroup;
        public CanvasGroup closeLeaderboardButton;

        [Header("Latest Score")]
        public CanvasGroup latestScoreCanvasGroup;
        public Text textLatestGameScoreValue;

        [Header("New Record")]
        public CanvasGroup newRecordCanvasGroup;
        public GameObject submitButtonHighlight;
        public Transform letterUpArrow;
        public Transform letterDownArrow;
        /// <summary>
        /// One Text per editable name character; each slot holds a single character, which Update
        /// reads as text[0].
        /// </summary>
        public Text[] letterSlots;
        [Tooltip("All strings will be added together, but you can easily separate letters into categories.")]
        public string[] allowableCharacters;
        public int maxNameLength = 10;
        public bool useCommasInScores = true;

        /// <summary>
        /// Concatenation of allowableCharacters built in Start; its order is the cycle order for
        /// vertical input, and its first character fills unused letter slots.
        /// </summary>
        string allAllowableCharacters = string.Empty;
        /// <summary>
        /// Working copy of the table, index 0 being the top score; replaced from storage by
        /// GetStorageRankings and edited in place by SubmitEndlessModeScore before the name is
        /// known.
        /// </summary>
        LeaderboardEntry[] rankings;

        /// <summary>
        /// True only while a new record is waiting for its name; Update ignores all input
        /// otherwise.
        /// </summary>
        bool enableNameEntryControls;
        /// <summary>
        /// Cursor for name entry: 0 to letterSlots.Length - 1 selects a letter slot, -1 selects the
        /// submit button.
        /// </summary>
        int currentNameEntrySelection;
        /// <summary>
        /// Index in rankings of the entry inserted for the new score, or -1 when the last
        /// submission was not a record; Update writes the confirmed name there.
        /// </summary>
        int newRecordIndexInRankings;

        void Awake()
        {
            Instance = this;
        }

        void Start()
        {
            latestScoreCanvasGroup.Hide();
            newRecordCanvasGroup.Hide();
            closeLeaderboardButton.Show();

            // Builds one string from all the category strings, so a letter index runs across
            // categories; e.g. {"AB", "12"} gives "AB12", where index 2 is '1'.
            foreach (var c in allowableCharacters)
            {
                this.allAllowableCharacters += c;
            }

            // Loads saved rankings so the table is filled before the first TurnOn.
            this.RefreshLeaderboard(clearRecentResults: false, fetchRankingsFromStorage: true);
        }

        /// <summary>
        /// With showGameResult the score goes through SubmitEndlessModeScore, which chooses the
        /// panels itself; otherwise only the table is shown, and menu navigation is turned on after
        /// a 0.01 second delay.
        /// </summary>
        public void TurnOn(bool showGameResult, int gameScore)
        {
            this.canvasGroup.Show();

            if (showGameResult)
            {
                SubmitEndlessModeScore(gameScore);
            }
            else
            {
                this.latestScoreCanvasGroup.Hide();
                this.newRecordCanvasGroup.Hide();
                this.closeLeaderboardButton.Show();

                Util.ExecuteCallbackAfterDelay(this, () => {
                    this.menuNavigation.TurnOn(instantReset: true);
                }, delayInSeconds: 0.01f);
            }
        }

        public void TurnOff()
        {
            this.menuNavigation.TurnOff();
            this.canvasGroup.Hide();
        }

        void Test()
        {
            var rankings = new LeaderboardEntry[10];
            rankings[0] = new LeaderboardEntry("Ava", 234234898, DateTime.Now.ToString());
            rankings[1] = new LeaderboardEntry("Ben", 101423400, DateTime.Now.ToString());
            rankings[2] = new LeaderboardEntry("Cleo", 9123400, DateTime.Now.ToString());
            rankings[3] = new LeaderboardEntry("Dov", 452340, DateTime.Now.ToString());
            rankings[4] = new LeaderboardEntry("Eli", 25340, DateTime.Now.ToString());
            rankings[5] = new LeaderboardEntry("0123456789asdfasdf", 250, DateTime.Now.ToString());

            SaveRankings(rankings);
        }

        /// <summary>
        /// JsonUtility serializes an object, not a bare array, so the array is wrapped in
        /// LeaderboardData; the whole stored table is replaced.
        /// </summary>
        void SaveRankings(LeaderboardEntry[] rankings)
        {
            var data = new LeaderboardData();
            data.rankings = rankings;
            var saveValue = JsonUtility.ToJson(data);
            StorageManager.SetLeaderboardValues(saveValue);
        }

        /// <summary>
        /// With fetchRankingsFromStorage false the in-memory table is redrawn, which lets
        /// SubmitEndlessModeScore show an inserted but unsaved entry; clearRecentResults also hides
        /// the latest-score panel.
        /// </summary>
        public void RefreshLeaderboard(bool clearRecentResults, bool fetchRankingsFromStorage)
        {
            if (fetchRankingsFromStorage)
            {
                this.rankings = GetStorageRankings();
            }

            if (this.rankings == null)
            {
                Debug.LogError("Leaderboard Rankings are null. Cannot populate before fetching from storage.");
            }

            UpdateLeaderboardUIUsingRankings(this.rankings);

            if (clearRecentResults)
            {
                this.latestScoreCanvasGroup.Hide();
            }
        }

        /// <summary>
        /// Reloads the saved table, inserts newScore at the first slot that is null, empty or holds
        /// a strictly lower score, and shifts later entries down, dropping the last one. Ties keep
        /// the older entry higher: with scores 500, 300, empty and a new 300, index 1 fails (300
        /// &lt; 300 is false), so the score lands at index 2. The insert is not saved here; Update
        /// saves it when the name is confirmed. Returns whether an insert happened.
        /// </summary>
        public bool SubmitEndlessModeScore(int newScore)
        {
            var isNewRecord = false;
            this.newRecordIndexInRankings = -1;

            // if it's a newRecord / higher score than the last most recent score, it goes in that slot
            this.rankings = GetStorageRankings();

            for (int i = 0; i < this.rankings.Length; i++)
            {
                if (this.rankings[i] == null || !this.rankings[i].hasValue || (this.rankings[i].hasValue && this.rankings[i].score < newScore))
                {
                    isNewRecord = true;
                    this.newRecordIndexInRankings = i;

                    // move all entries down one from bottom to this index, throwing away last entry
                    for (int j = this.rankings.Length - 1; j > i; j--)
                    {
                        // Walks from the bottom so each entry is copied before its own slot is
                        // overwritten; e.g. inserting at 1 in a table of 10 copies 8 to 9, then 7
                        // to 8, and so on down to 1 to 2.
                        this.rankings[j] = this.rankings[j-1];
                    }

                    // new Record! Get the next free letter entry at index
                    this.rankings[i] = new LeaderboardEntry(String.Empty, newScore, DateTime.Now.ToString());
                    break;
                }
            }

            RefreshLeaderboard(clearRecentResults: false, fetchRankingsFromStorage: false);

            // if it's a new record, check to see if we need to put a name in
            if (isNewRecord)
            {
                // Prepopulate the text with the last entered new record name
                var defaultName = StorageManager.GetLastNewRecordName(Config.game.defaultNewRecordName);
                // Fills every slot with the first allowable character, then overwrites the leading
                // slots with the last saved name; characters beyond the slot count are only
                // logged.
                foreach (var slot in letterSlots)
                {
                    slot.text = this.allAllowableCharacters[0].ToString();
                }

                for (int i = 0; i < defaultName.Length; i++)
                {
                    if (i < letterSlots.Length)
                    {
                        // Only logs; a character outside the set is still placed in the slot.
                        VerifyLetterIsValid(defaultName[i]);
                        letterSlots[i].text = defaultName[i].ToString();
                    }
                    else
                    {
                        Debug.LogError("Warning! Default name \"{0}\" for leaderboard is longer than the {1} slots available.", defaultName, letterSlots.Length);
                    }
                }

                // The cursor starts on the first letter, and name entry then runs in Update.
                this.enableNameEntryControls = true;
                this.currentNameEntrySelection = 0;
                PositionNameEntrySelection();

                newRecordCanvasGroup.Show();
                latestScoreCanvasGroup.Hide();
                closeLeaderboardButton.Hide();
            }
            else
            {
                // leaderboard didn't change, so just show a latest game result
                this.textLatestGameScoreValue.text = StringHelper.AddCommas(newScore);
                this.latestScoreCanvasGroup.Show();
                this.newRecordCanvasGroup.Hide();
                this.closeLeaderboardButton.Show();
                this.enableNameEntryControls = false;

                Util.ExecuteCallbackAfterDelay(this, () => {
                    this.menuNavigation.TurnOn(instantReset: true);
                }, delayInSeconds: 0.01f);
            }

            return isNewRecord;
        }

        void VerifyLetterIsValid(char letter)
        {
           if (!this.allAllowableCharacters.Contains(letter.ToString()))
            {
                Debug.Log("Letter '{0}' is not in allowable new record letters: \"{1}\"", letter, this.allAllowableCharacters);
            }
        }

            /// <summary>
            /// Writes one line per slot, with null or empty slots as blank lines, so the names and
            /// scores Texts stay row-aligned; e.g. entries A, empty, B give the names text
            /// "A\n\nB".
            /// </summary>
            void UpdateLeaderboardUIUsingRankings(LeaderboardEntry[] rankings)
        {
            var names = String.Empty;
            var scores = String.Empty;

            bool first = true;
            foreach (var entry in rankings)
            {
                if (first)
                {
                    first = false;
                }
                else
                {
                    names += "\n";
                    scores += "\n";
                }

                if (entry != null && entry.hasValue)
                {
                    // Caps the shown name at maxNameLength characters no matter what was stored; a
                    // saved name can be longer.
                    names += entry.name.Substring(0, Mathf.Min(maxNameLength, entry.name.Length));
                    scores += StringHelper.AddCommas(entry.score);
                }
            }

            this.textName.text = names;
            this.textScore.text = scores;
        }

        /// <summary>
        /// Selection -1 shows the submit highlight and hides the arrows; any letter index hides the
        /// highlight and moves both arrows to the x position of that slot's transform, keeping
        /// their own y and z.
        /// </summary>
        void PositionNameEntrySelection()
        {
            if (this.currentNameEntrySelection == -1)
            {
                this.submitButtonHighlight.SetActive(true);
                this.letterUpArrow.gameObject.SetActive(false);
                this.letterDownArrow.gameObject.SetActive(false);
            }
            else
            {
                this.submitButtonHighlight.SetActive(false);
                this.letterUpArrow.gameObject.SetActive(true);
                this.letterDownArrow.gameObject.SetActive(true);

                this.letterUpArrow.position = this.letterUpArrow.position.SetX(this.letterSlots[this.currentNameEntrySelection].transform.position.x);
                this.letterDownArrow.position = this.letterDownArrow.position.SetX(this.letterUpArrow.position.x);
            }
        }

        /// <summary>
        /// With nothing stored, returns 10 null slots; otherwise returns the array parsed from the
        /// JSON, whose length is whatever was saved.
        /// </summary>
        LeaderboardEntry[] GetStorageRankings()
        {
            // order from TOP down, so index 0 is first
            var leaderboardValues = StorageManager.GetLeaderboardValues();
            var rankings = new LeaderboardEntry[10];

            if (!String.IsNullOrEmpty(leaderboardValues))
            {
                var leaderboardData = JsonUtility.FromJson<LeaderboardData>(leaderboardValues);
                rankings = leaderboardData.rankings;
            }

            return rankings;
        }

        /// <summary>
        /// Handles name entry each frame while enableNameEntryControls is set. Horizontal input
        /// moves the cursor, as do Cancel (treated as left) and Confirm on a letter (treated as
        /// right); Confirm on the submit button saves the name. Vertical input cycles the selected
        /// letter.
        /// </summary>
        void Update()
        {
            if (enableNameEntryControls)
            {
                bool cancel = false;
                bool confirm = false;

                if (InputManager.Instance.GetButtonUp(ButtonIds.Confirm))
                {
                    // done editing, save it!
                    if (this.currentNameEntrySelection == -1)
                    {
                        // Joins the slot characters and trims trailing whitespace, so a name
                        // padded with trailing spaces is stored without them.
                        var newName = string.Join("", System.Linq.Enumerable.Select(this.letterSlots, x => x.text).ToArray());
                        newName = newName.TrimEnd();

                        StorageManager.SetLastNewRecordName(newName);

                        // Writes the name into the entry inserted by SubmitEndlessModeScore and
                        // saves, then reloads from storage so the table shows what was stored.
                        rankings[this.newRecordIndexInRankings].name = newName;
                        SaveRankings(rankings);

                        RefreshLeaderboard(clearRecentResults: false, fetchRankingsFromStorage: true);
                        this.enableNameEntryControls = false;

                        this.newRecordCanvasGroup.Hide();
                        this.closeLeaderboardButton.Show();
                        this.menuNavigation.TurnOn(instantReset: true);
                    }
                    else
                    {
                        confirm = true;
                    }
                }

                if (InputManager.Instance.GetButtonUp(ButtonIds.Cancel))
                {
                    cancel = true;
                }

                var hDown = InputManager.Instance.GetAxisButtonDown(ButtonIds.HorizontalAxis);

                if ((hDown != 0f) || (cancel) || confirm)
                {
                    bool right = true;

                    if (cancel || (hDown < 0))
                    {
                        right = false;
                    }

                    // Left or Cancel on the first letter leaves the cursor where it is.
                    if (this.currentNameEntrySelection == 0)
                    {
                        if (right)
                        {
                            this.currentNameEntrySelection++;
                        }
                    }
                    else if (this.currentNameEntrySelection == -1)
                    {
                        // submit Button
                        if (!right)
                        {
                            // go back to the end of the letters
                            this.currentNameEntrySelection = this.letterSlots.Length - 1;
                        }
                    }
                    else
                    {
                        // Moving right past the last letter lands on the submit button; e.g. with
                        // 5 slots, right from index 4 gives 5, which becomes -1.
                        var move = (right) ? 1 : -1;
                        this.currentNameEntrySelection += move;

                        // move into submit button
                        if (this.currentNameEntrySelection == this.letterSlots.Length)
                        {
                            this.currentNameEntrySelection = -1;
                        }
                    }

                    PositionNameEntrySelection();
                }

                var vDown = InputManager.Instance.GetAxisButtonDown(ButtonIds.VerticalAxis);

                if (vDown != 0f)
                {
                    // only do this when nameEntry has a letter selection
                    if (this.currentNameEntrySelection >= 0)
                    {
                        var currentLetterSlot = this.letterSlots[this.currentNameEntrySelection];
                        // IndexOf gives -1 for a character outside the set, so a step forward
                        // turns it into the first character and a step back into the last.
                        var currentLetterSlotIndex = this.allAllowableCharacters.IndexOf(currentLetterSlot.text[0]);

                        // A negative vertical value steps forward through the characters and a
                        // positive one steps back, each wrapping at the ends; e.g. with "ABC",
                        // negative on 'C' gives 'A' and positive on 'A' gives 'C'.
                        if (vDown < 0)
                        {
                            currentLetterSlotIndex++;
                            if (currentLetterSlotIndex >= this.allAllowableCharacters.Length)
                            {
                                currentLetterSlotIndex = 0;
                            }
                        }
                        else if (vDown > 0)
                        {
                            currentLetterSlotIndex--;
                            if (currentLetterSlotIndex < 0)
                            {
                                currentLetterSlotIndex = this.allAllowableCharacters.Length - 1;
                            }
                        }

                        currentLetterSlot.text = this.allAllowableCharacters[currentLetterSlotIndex].ToString();
                    }
                }
            }
        }
    }
}
