// Stand-in for the match-3 kit's game scene (not rebuilt): the booster and popup openers the
// store returns to only print which one was opened.
using System;
using UnityEngine;

namespace GameVanilla.Game.Scenes
{
    public class GameScene : MonoBehaviour
    {
        /// <summary>Which booster button (1-4) or the no-moves popup (5) opened the store.</summary>
        public static int lastButton;

        public Component gamePools;
        public GameObject backgroundTiles;

        public void OnBooster1ButtonPressed() { Opened("booster 1"); }
        public void OnBooster2ButtonPressed() { Opened("booster 2"); }
        public void OnBooster3ButtonPressed() { Opened("booster 3"); }
        public void OnBooster4ButtonPressed() { Opened("booster 4"); }
        public void OpenNoMovesOrTimePopup() { Opened("no moves or time popup"); }

        private static void Opened(string what)
        {
            Console.WriteLine("match3: " + what + " opened");
        }
    }
}
