/*
 * Talks to a Bmob table named after the GameType member. UpdateLeaderLayout_OnlinePanel fills the
 * upper rows with the top scores and the "NinthItem" row with the player's own score and rank,
 * through nested async callbacks. UpdateLeaderOnline uploads a score. With no saved object ID it
 * creates a row and stores the new object ID and numeric ID in PlayerPrefs; otherwise it updates
 * the row only when the new score beats the stored one. The fields carry values into later
 * callbacks, so calls that overlap share them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using cn.bmob.io;
using UnityEngine.UI;
using cn.bmob.api;
using cn.bmob.response;

namespace LeaderBoards
{
    public class LeaderLayout_OnlinePanel : MonoBehaviour
    {
        //传入表名
        private string tableName;
        private int currentScore;
        private string currentObjectId;
        private GameType currentGameType;
        private bool IsCreate;

        public void UpdateLeaderLayout_OnlinePanel(GameType gameType,string objectId)
        {
            tableName = System.Enum.GetName(typeof(GameType), gameType);
            //先清空除最后一项外的名次，等数据准备就绪再显示
            for (int i = 0; i < transform.childCount - 1; i++)
            {
                transform.GetChild(i).GetComponent<LeaderItem>().SetLeaderItemValues(string.Empty, 0);
            }
            List<Leader_Online> leaderList = new List<Leader_Online>();
            BmobQuery query = new BmobQuery();
            // The server sorts by Score, highest first, and returns at most eight rows.
            query.OrderByDescending("Score");
            query.Limit(8);

            //查询排行榜并排序
            LeaderBoardsManager.Instance.bmobUnity.Find<Leader_Online>(tableName, query, (resp, exception) =>
            {
                if (exception != null)
                {
                    print("查询失败, 失败原因为： " + exception.Message);
                    return;
                }
                leaderList = resp.results;

                for (int i = 0; i < transform.childCount - 1; i++)
                {
                    // If there are fewer results than rows, the remaining rows stay blank from the
                    // earlier clearing.
                    if(i > leaderList.Count - 1)
                    {
                        break;
                    }
                    // Score is a BmobInt and is turned into an int through its string form.
                    transform.GetChild(i).GetComponent<LeaderItem>().SetLeaderItemValues(leaderList[i].PlayerName, Convert.ToInt32(leaderList[i].Score.ToString()));
                }
            });


            //查询当号排名
            LeaderBoardsManager.Instance.bmobUnity.Get<Leader_Online>(tableName, objectId, (resp, exception) =>
            {
                // This lookup is sent straight after the top-list query without waiting for it, so
                // the two callbacks can arrive in either order; they write different rows.
                if (exception != null)
                {
                    print("查询失败, 失败原因为： " + exception.Message);
                    return;
                }
                if (resp.Score == null)
                {
                    // The three-argument overload also writes the rank, so it needs a RankingText
                    // child; rank and score show as -1.
                    transform.Find("NinthItem").GetComponent<LeaderItem>().SetLeaderItemValues(-1,"暂无排名", -1);
                    return;
                }

                transform.Find("NinthItem").GetComponent<LeaderItem>().SetLeaderItemValues(resp.PlayerName,Convert.ToInt32(resp.Score.ToString()));
                









                // Counts rows with a strictly higher score, and the rank is that count plus one,
                // so tied scores share the best rank. Example: with scores 90, 80 and 80, a player
                // at 80 has a count of 1 and is ranked 2.
                BmobQuery rankQuery = new BmobQuery();
                rankQuery.WhereGreaterThan("Score", resp.Score);
                rankQuery.Count();

                LeaderBoardsManager.Instance.bmobUnity.Find<Leader_Online>(tableName, rankQuery, (r, e) =>
                {
                    if (e != null)
                    {
                        // An error whose message contains "404 Not Found" is taken to mean no
                        // higher scores, and rank 1 is shown. Any other error leaves the rank as
                        // it was.
                        if (e.Message.Contains("404 Not Found"))
                        {
                            this.transform.Find("NinthItem").GetComponent<LeaderItem>().SetLeaderItemValues(1);
                        }
                        return;
                    }
                    Debug.Log(r.results.Count);
                    // Rank is taken from the count, converted through its string form.
                    this.transform.Find("NinthItem").GetComponent<LeaderItem>().SetLeaderItemValues(Convert.ToInt32(r.count.ToString()) + 1);
                });
            });
        }

        /// <summary>
        /// 游戏结束更新排行榜表并保存排行榜数据
        /// </summary>
        /// <param name="gameType"></param>
        /// <param name="objectID"></param>
        /// <param name="score"></param>
        public void UpdateLeaderOnline(GameType gameType,string objectID, int score)
        {
            // Kept in fields because UpdateData and CreateBmobData run later from callbacks and
            // read these instead of parameters.
            tableName = System.Enum.GetName(typeof(GameType), gameType);
            currentScore = score;
            currentGameType = gameType;
            currentObjectId = objectID;
            // An empty ID or "-1" means this game has no row yet, so one is created.
            if (string.IsNullOrEmpty(objectID) || objectID.Equals("-1"))
            {
                Debug.Log("objectId为空转为添加数据");
                CreateBmobData();
                return;
            }
            //判断这条数据的历史分数是否小于这次新分数,小于就更新数据，大于就保存不变
            LeaderBoardsManager.Instance.bmobUnity.Get<Leader_Online>(tableName, objectID, (resp, exception) =>
            {
                if (exception != null)
                {
                    print("查询失败, 失败原因为： " + exception.Message);
                    return;
                }
                // The comparison is strictly greater: with a stored 120, a new 120 leaves the row
                // unchanged.
                if(currentScore > Convert.ToInt32(resp.Score.ToString()))
                {
                    UpdateData();
                    Debug.Log("更新分数");
                }
                return;
            });
        }

        #region private
        /// <summary>
        /// 更新排行榜数据
        /// </summary>
        private void UpdateData()
        {
            // Sends the current player name with the new score. write puts only those two columns
            // into the update.
            Leader_Online leader_Online = new Leader_Online(LeaderBoardsManager.Instance.PlayerName, currentScore);

            LeaderBoardsManager.Instance.bmobUnity.Update(tableName, currentObjectId, leader_Online, (resp, exception) =>
            {
                if (exception != null)
                {
                    print("保存失败, 失败原因为： " + exception.Message);
                    return;
                }
                print("保存成功, @" + resp.updatedAt);
            });

        }
        /// <summary>
        /// 创建排行榜数据
        /// </summary>
        private void CreateBmobData()
        {
            Leader_Online leader_Online = new Leader_Online(LeaderBoardsManager.Instance.PlayerName, currentScore);

            // After the create succeeds, the object ID is saved under the same "<Game>ObjectID"
            // key that GetObjectID reads, so later uploads take the update path.
            LeaderBoardsManager.Instance.bmobUnity.Create(tableName, leader_Online, (resp, exception) =>
            {
                if (exception != null)
                {
                    print("保存失败, 失败原因为： " + exception.Message);
                    return;
                }
                string objectId = resp.objectId;
                switch (currentGameType)
                {
                    case GameType.Game_1010:
                        PlayerPrefs.SetString("Game_1010ObjectID", objectId);
                        break;
                    case GameType.PopStar:
                        PlayerPrefs.SetString("Game_PopStarObjectID", objectId);
                        break;
                    case GameType.Tetris:
                        PlayerPrefs.SetString("Game_TetrisObjectID", objectId);
                        break;
                    case GameType.Jump:
                        PlayerPrefs.SetString("Game_JumpObjectID", objectId);
                        break;
                    case GameType.Boing:
                        PlayerPrefs.SetString("Game_BoingObjectID", objectId);
                        break;
                    case GameType.GravityBall:
                        PlayerPrefs.SetString("Game_GravityBallObjectID", objectId);
                        break;
                    default:
                        Debug.Log("ObjectID没能保存");
                        break;
                }

                // Fetches the new row again to read its ID column, then saves it as an int under a
                // per-game "<Game>ID" key.
                LeaderBoardsManager.Instance.bmobUnity.Get<Leader_Online>(tableName, objectId, (r, e) =>
                {
                    if (e != null)
                    {
                        print("查询失败, 失败原因为： " + e.Message);
                        return;
                    }

                    switch (currentGameType)
                    {
                        case GameType.Game_1010:
                            PlayerPrefs.SetInt("Game_1010ID", Convert.ToInt32(r.ID.ToString()));
                            Debug.Log("<color=red>ID:" + PlayerPrefs.GetInt("Game_1010ID") + "</color>");
                            break;
                        case GameType.PopStar:
                            PlayerPrefs.SetInt("Game_PopStarID", Convert.ToInt32(r.ID.ToString()));
                            Debug.Log("<color=red>ID:" + PlayerPrefs.GetInt("Game_PopStarID") + "</color>");
                            break;
                        case GameType.Tetris:
                            PlayerPrefs.SetInt("Game_TetrisID", Convert.ToInt32(r.ID.ToString()));
                            Debug.Log("<color=red>ID:" + PlayerPrefs.GetInt("Game_TetrisID") + "</color>");
                            break;
                        case GameType.Jump:
                            PlayerPrefs.SetInt("Game_JumpID", Convert.ToInt32(r.ID.ToString()));
                            Debug.Log("<color=red>ID:" + PlayerPrefs.GetInt("Game_JumpID") + "</color>");
                            break;
                        case GameType.Boing:
                            PlayerPrefs.SetInt("Game_BoingID", Convert.ToInt32(r.ID.ToString()));
                            Debug.Log("<color=red>ID:" + PlayerPrefs.GetInt("Game_BoingID") + "</color>");
                            break;
                        case GameType.GravityBall:
                            PlayerPrefs.SetInt("Game_GravityBallID", Convert.ToInt32(r.ID.ToString()));
                            Debug.Log("<color=red>ID:" + PlayerPrefs.GetInt("Game_GravityBallID") + "</color>");
                            break;
                        default:
                            Debug.Log("ID没能保存");
                            break;
                    }
                    
                });
            });
        }
        #endregion
    }
}
