/*
 * Works as the shared entry point for the leaderboard UI. Awake keeps the canvas and event system
 * across scene loads, initializes Bmob once, and loads or creates the player name before hiding
 * the panel. ShowLeaderBoardsPanel opens the panel for one game type and hides that game's own UI,
 * which OnDisable shows again. The update methods pass the remembered game type, the player name
 * and the per-game object ID from PlayerPrefs on to the local and online panels.
 */
using UnityEngine;
using UnityEngine.UI;
using cn.bmob.api;

namespace LeaderBoards
{
    public class LeaderBoardsManager : MonoBehaviour
    {

        #region 外部属性
        /// <summary>
        /// Set by the first Awake only. Later copies do not replace it and leave their own
        /// bmobUnity unset.
        /// </summary>
        private static LeaderBoardsManager _instance;
        public static LeaderBoardsManager Instance
        {
            get
            {
                return _instance;
            }
        }
        public BmobUnity bmobUnity { get; private set; }
        public string PlayerName { get; private set; }
        private GameType gameType;
        #endregion

        #region 内部属性
        //ObjectId为Bmob数据表内的唯一值，可以使用这个属性精确查找数据
        private string ObjectID { get; set; }
        //各思考排行榜排行面板
        private LeaderLayout_LocalPanel localPanel;
        private LeaderLayout_OnlinePanel onlinePanel;

        private GameObject jump_UIController;
        private GameObject boing_Canvas;
        #endregion

        #region MonoBehaviour
        
        void Awake()
        {
            //开启游戏默认隐藏
            DontDestroyOnLoad(GameObject.Find("LeaderBoardsCanvas"));
            // These objects persist across scene loads, so the leaderboard can be opened from any
            // game scene.
            DontDestroyOnLoad(GameObject.Find("EventSystem"));
            // Only the first instance initializes Bmob, using the BmobUnity component on the
            // canvas object.
            if (_instance == null)
            {
                _instance = this;
                //初始化Bmob组件
                bmobUnity = GameObject.Find("LeaderBoardsCanvas").GetComponent<BmobUnity>();
                bmobUnity.initialize("YOUR_APPLICATION_ID", "YOUR_REST_API_KEY");
            }

            // Both panels are looked up by child name. GetComponent on a missing child throws
            // here.
            localPanel = transform.Find("LeaderLayout_LocalPanel").GetComponent<LeaderLayout_LocalPanel>();
            onlinePanel = transform.Find("LeaderLayout_OnlinePanel").GetComponent<LeaderLayout_OnlinePanel>();

            //判断是否有玩家昵称记录
            if (string.IsNullOrEmpty(PlayerPrefs.GetString("PlayerNameInfo")))
            {
                // On first run the name is the device model followed by a random number from 1000
                // to 99999 (the int upper bound is exclusive). It is saved so later runs reuse the
                // same name.
                PlayerName = SystemInfo.deviceModel + Random.Range(1000, 100000);
                PlayerPrefs.SetString("PlayerNameInfo", PlayerName);
            }
            else
            {
                PlayerName = PlayerPrefs.GetString("PlayerNameInfo");
            }
            
            // The panel stays hidden until ShowLeaderBoardsPanel activates it.
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Runs each time the panel is hidden. It turns the local toggle off and reactivates the
        /// game UI that ShowLeaderBoardsPanel hid for Jump or Boing; other game types have nothing
        /// to restore.
        /// </summary>
        public void OnDisable()
        {   
            transform.Find("Toggle_Local").GetComponent<Toggle>().isOn = false;
            if(gameType == GameType.Jump)
            {
                jump_UIController.SetActive(true);
            }
            else if(gameType == GameType.Boing)
            {
                boing_Canvas.SetActive(true);
            }
        }

        #endregion

        #region API
        public void ShowLeaderBoardsPanel(GameType gameType)
        {
            this.gameObject.SetActive(true);
            this.gameType = gameType;
            // Every opening starts with the local toggle on and the local rows refreshed for the
            // given game.
            transform.Find("Toggle_Local").GetComponent<Toggle>().isOn = true;
            localPanel.UpdateLeaderLayout_LocalPanel(gameType);
            if (gameType == GameType.Jump)
            {
                // GameObject.Find only sees active objects, so the reference is taken here, while
                // the game UI is still visible, and kept for OnDisable to reactivate.
                jump_UIController = GameObject.Find("UIController");
                jump_UIController.SetActive(false);
            }
            else if (this.gameType == GameType.Boing)
            {
                boing_Canvas = GameObject.Find("Canvas");
                boing_Canvas.SetActive(false);
            }
        }
        /// <summary>
        /// 更新本地排行榜界面每项排名分数
        /// </summary>
        public void UpdateLeaderLayout_LocalPanel()
        {
            // Uses the game type stored by the last ShowLeaderBoardsPanel call.
            localPanel.UpdateLeaderLayout_LocalPanel(gameType);
        }
        public void UpdateLeaderPlayerPrefsInfo(GameType gameType,int score)
        {
            // Records the score under the persisted player name.
            localPanel.UpdateLeaderPlayerPrefsInfo(gameType, PlayerName, score);
        }
        /// <summary>
        /// 更新在线排行榜界面每项排名分数
        /// </summary>
        public void UpdateLeaderLayout_OnlinePanel()
        {
            // Fetched fresh because CreateBmobData may have saved a new object ID since the last
            // call.
            ObjectID = GetObjectID(gameType);
            onlinePanel.UpdateLeaderLayout_OnlinePanel(gameType,ObjectID);
        }
        public void UpdateLeaderOnline(GameType gameType, int score)
        {
            ObjectID = GetObjectID(gameType);
            onlinePanel.UpdateLeaderOnline(gameType, ObjectID, score);
        }
        #endregion

        #region private
        /// <summary>
        /// 根据游戏类型获取对应排行榜数据zi的ObjectId
        /// </summary>
        /// <param name="gameType"></param>
        /// <returns></returns>
        private string GetObjectID(GameType gameType)
        {
            // Unknown types return an empty string, and so does PlayerPrefs for a missing key.
            // UpdateLeaderOnline treats an empty ID as "no row yet" and creates one.
            string objectID = string.Empty;
            switch (gameType)
            {
                case GameType.Game_1010:
                    objectID = PlayerPrefs.GetString("Game_1010ObjectID");
                    break;
                case GameType.PopStar:
                    objectID = PlayerPrefs.GetString("Game_PopStarObjectID");
                    break;
                case GameType.Tetris:
                    objectID = PlayerPrefs.GetString("Game_TetrisObjectID");
                    break;
                case GameType.Jump:
                    objectID = PlayerPrefs.GetString("Game_JumpObjectID");
                    break;
                case GameType.Boing:
                    objectID = PlayerPrefs.GetString("Game_BoingObjectID");
                    break;
                case GameType.GravityBall:
                    objectID = PlayerPrefs.GetString("Game_GravityBallObjectID");
                    break;
                default:
                    Debug.Log("没找到对应ObjectID");
                    break;
            }
            return objectID;
        }
        #endregion
    }
}
