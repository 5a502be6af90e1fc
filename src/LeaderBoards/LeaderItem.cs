/*
 * Shows one leaderboard row by writing rank, name and score into child Text components found by
 * name. The rank text is optional.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LeaderBoards
{
    public class LeaderItem : MonoBehaviour
    {
        private Text ranking;
        private Text playerName;
        private Text score;

        void Awake()
        {
            // Rows without a RankingText child leave ranking null, so only the name-and-score
            // overload fits them.
            if(transform.Find("RankingText") != null)
            {
                ranking = transform.Find("RankingText").GetComponent<Text>();
            }
            playerName = transform.Find("Name").GetComponent<Text>();
            score = transform.Find("Score").GetComponent<Text>();
        }

        public void SetLeaderItemValues(int rank, string name, int score)
        {
            // Numbers are written as plain text, so a -1 passed in appears as "-1".
            ranking.text = rank.ToString();
            playerName.text = name;
            this.score.text = score.ToString();
        }
        public void SetLeaderItemValues(string name, int score)
        {
            playerName.text = name;
            this.score.text = score.ToString();
        }

        public void SetLeaderItemValues(int rank)
        {
            ranking.text = rank.ToString();
        }
    }
}
