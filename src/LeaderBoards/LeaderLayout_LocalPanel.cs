/*
 * Keeps a per-game top-nine list in PlayerPrefs as "name,score|name,score" and fills the child
 * rows from it. UpdateLeaderPlayerPrefsInfo merges an optional new score and writes the list back.
 * Passing "-1" and -1 adds nothing, which is how the display refresh reads the list. CommonSort
 * orders the merged list with the highest score first.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;

namespace LeaderBoards
{
    public class LeaderLayout_LocalPanel : MonoBehaviour
    {
        public void UpdateLeaderLayout_LocalPanel(GameType gameType)
        {
            // The "-1"/-1 pair adds no entry, but a stored list is still sorted, cut to nine and
            // saved again.
            List<Leader_Local> leaderList = UpdateLeaderPlayerPrefsInfo(gameType, "-1", -1);
            // With no entries every child row is cleared; every child must carry a LeaderItem.
            if(leaderList.Count == 0)
            {
                foreach (Transform child in transform)
                {
                    child.GetComponent<LeaderItem>().SetLeaderItemValues(string.Empty, 0);
                }
                return;
            }
            for (int i = 0; i < transform.childCount; i++)
            {
                // Rows past the end of the list are blanked: with 9 children and 4 entries, rows 4
                // to 8 (zero-based) are cleared.
                if (i > leaderList.Count - 1)
                {
                    transform.GetChild(i).GetComponent<LeaderItem>().SetLeaderItemValues(string.Empty, 0);
                }
                else
                {
                    transform.GetChild(i).GetComponent<LeaderItem>().SetLeaderItemValues(leaderList[i].PlayerName, leaderList[i].Score);
                }
            }
        }

        /// <summary>
        /// 获取排行榜信息保存记录，同时返回含有新数据的List
        /// </summary>
        /// <param name="name"></param>
        /// <param name="score"></param>
        /// <returns></returns>
        public List<Leader_Local> UpdateLeaderPlayerPrefsInfo(GameType gameType,string name, int score)
        {
            string leaderName = string.Empty;

            switch (gameType)
            {
                case GameType.Game_1010:
                    leaderName = "Game_1010LeaderBoards";
                    break;
                case GameType.PopStar:
                    leaderName = "Game_PopStarLeaderBoards";
                    break;
                case GameType.Tetris:
                    leaderName = "Game_TetrisLeaderBoards";
                    break;
                case GameType.Jump:
                    leaderName = "Game_JumpLeaderBoards";
                    break;
                case GameType.Boing:
                    leaderName = "Game_BoingLeaderBoards";
                    break;
                case GameType.GravityBall:
                    leaderName = "Game_GravityBallLeaderBoards";
                    break;
                default:
                    Debug.Log("未找到游戏类型");
                    return null;
            }

            List<Leader_Local> newLeaderList = new List<Leader_Local>();
            Leader_Local newLeader = null;
            // A new entry is added only when the name and the score both differ from the "-1"/-1
            // pair. It goes in first, ahead of the stored entries.
            if (name != "-1" && score != -1)
            {
                newLeader = new Leader_Local(name, score);
                newLeaderList.Add(newLeader);
            }

            Debug.Log(leaderName);
            // A missing key gives an empty string. In that case any new entry is saved alone,
            // without sorting or the checks below.
            string oldLeaderListString = PlayerPrefs.GetString(leaderName);
            if (!string.IsNullOrEmpty(oldLeaderListString))
            {
                string[] leaderArray = oldLeaderListString.Split('|');

                foreach (string leaderStr in leaderArray)
                {
                    newLeaderList.Add(Leader_Local.ParseLeader(leaderStr));
                }

                //如果传入是有效数据，不为0时
                if (newLeader != null && newLeader.Score <= 0)
                {
                    newLeaderList.Remove(newLeader);
                    Debug.Log("新数据比排行榜上得所有分数都小返回原排行榜");
                    return newLeaderList;
                }

                //大于9并且新数据小于List中所有数据，返回旧数据
                if (newLeader != null && newLeaderList.Count > 9 && Leader_Local.Compare(newLeader, newLeaderList[newLeaderList.Count - 1]))
                {
                    newLeaderList.Remove(newLeader);
                    Debug.Log("新数据比排行榜上得所有分数都小返回原排行榜");
                    return newLeaderList;
                }

                CommonSort(newLeaderList, Leader_Local.Compare);
                List<Leader_Local> temp = new List<Leader_Local>();
                for (int i = 0; i < newLeaderList.Count; i++)
                {
                    // Only indexes 0 to 8 are kept, so the board holds at most nine entries.
                    if (i > 8)
                    {
                        break;
                    }
                    temp.Add(newLeaderList[i]);
                }
                newLeaderList = temp;
            }

            StringBuilder newLeaderListString = new StringBuilder();

            foreach (Leader_Local leader in newLeaderList)
            {
                if (leader != null)
                {
                    // Each entry is written in the same "name,score" form that ParseLeader reads
                    // back.
                    newLeaderListString.Append(leader.ToString() + "|");
                }
            }
            if (newLeaderListString.Length > 0)
            {
                // Removes the trailing '|'. An empty list is stored as an empty string, which
                // later reads back as no entries.
                newLeaderListString.Remove(newLeaderListString.Length - 1, 1);
            }
            PlayerPrefs.SetString(leaderName, newLeaderListString.ToString());
            return newLeaderList;
        }

        /// <summary>
        /// 从大到小排序传入List
        /// </summary>
        /// <param name="leaderList"></param>
        /// <param name="compareMethod"></param>
        private void CommonSort(List<Leader_Local> leaderList, Func<Leader_Local, Leader_Local, bool> compareMethod)
        {
            //标志是否仍然交换元素（即列表是否仍在有序化）
            bool swapped = true;
            
            do
            {
                //假设排序已经完成
                swapped = false;

                // Works as a bubble sort: each pass swaps neighbours whenever compareMethod
                // returns true, and passes repeat until one makes no swap. Example: [30,50,40]
                // becomes [50,40,30] after one pass, and a second pass confirms it.
                for (int i = 0; i < leaderList.Count - 1; i++)
                {
                    if (compareMethod(leaderList[i], leaderList[i + 1]))
                    {
                        Leader_Local temp;
                        temp = leaderList[i];
                        leaderList[i] = leaderList[i + 1];
                        leaderList[i + 1] = temp;
                        swapped = true;
                    }
                }
            } while (swapped);
        }
    }
}
