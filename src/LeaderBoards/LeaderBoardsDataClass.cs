/*
 * Holds two score-record shapes. The local one is stored as "name,score" text and ordered by
 * Compare. The online one is a table row that Bmob fills from and writes to the columns ID,
 * PlayerName and Score.
 */
using System;
using cn.bmob.io;

namespace LeaderBoards
{
    /*
    本地排行榜数据
        名称     类型
    PlayerName: String
    Score: integer
    */
    public class Leader_Local
    {
        public Leader_Local(string name, int score)
        {
            this.PlayerName = name;
            this.Score = score;
        }

        public string PlayerName { get; private set; }
        public int Score { get; private set; }
        /// <summary>
        /// 静态比较方法，前者分数小于后者时返回true，传值更方便
        /// </summary>
        /// <param name="leader1"></param>
        /// <param name="leader2"></param>
        /// <returns></returns>
        public static bool Compare(Leader_Local leader1,Leader_Local leader2)
        {
            // The comparison is strictly less-than, so equal scores return false. CommonSort swaps
            // when this is true, which puts higher scores first and never swaps ties.
            if (leader1.Score < leader2.Score)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 字符串转自定义类型，由字符拆分找出对应玩家名和分数组成
        /// </summary>
        /// <param name="leaderStr"></param>
        /// <returns></returns>

        public static Leader_Local ParseLeader(string leaderStr)
        {
            // Splits at the last comma so that names containing commas survive: "Ann,Lee,120"
            // gives the name "Ann,Lee" and the score 120. int.Parse throws if the text after that
            // comma is not a number.
            int separatorIndex = leaderStr.LastIndexOf(',');
            return new Leader_Local(leaderStr.Substring(0, separatorIndex), int.Parse(leaderStr.Substring(separatorIndex + 1)));
        }

        //自定义类型转字符串，用某个符号拼接玩家名和分数
        public override string ToString()
        {
            // Produces the exact format ParseLeader reads back. The '|' between entries is added
            // by the caller.
            return this.PlayerName + "," + this.Score.ToString();
        }
    }
    /*
    在线排行榜数据表项
        名称     类型
    PlayerName: String
    Score: integer
    */
    public class Leader_Online : BmobTable
    {
        public Leader_Online()
        {

        }
        /// <summary>
        /// The int score becomes a BmobInt through that type's conversion from int.
        /// </summary>
        public Leader_Online(string name, int score)
        {
            this.PlayerName = name;
            this.Score = score;
        }

        public string PlayerName { get; private set; }
        public BmobInt Score { get; private set; }
        public BmobInt ID { get; private set; }
        /// <summary>
        /// Base fields are read first, then ID, PlayerName and Score are taken from the response by
        /// column name.
        /// </summary>
        public override void readFields(BmobInput input)
        {
            base.readFields(input);
            this.ID = input.getInt("ID");
            this.PlayerName = input.getString("PlayerName");
            this.Score = input.getInt("Score");
        }

        /// <summary>
        /// Only PlayerName and Score are written, whatever the all flag says, so ID is never sent
        /// back on create or update.
        /// </summary>
        public override void write(BmobOutput output, bool all)
        {
            output.Put("PlayerName", this.PlayerName);
            //排行榜进度暂时只需要一个进度数据，所以有了一个版本
            output.Put("Score", this.Score);
        }
    }
}
