/*
 * Runs the store screen. Start fills the coin and prop labels from Config.SharedConfig, and Update
 * turns each new touch or mouse press into a point raycast that dispatches on the hit object's
 * name. Prop purchases spend coins at once and count what this visit bought. Coin packs go through
 * DoBuy, which records the pending amount and asks the Android activity to pay; CoinsBought then
 * credits that amount. GoBack leaves once, handing the counts to a toolbar, the main menu or the
 * game scene, and then destroys the store objects.
 */
using System.Collections;
using UnityEngine;
using GameVanilla.Game.Scenes;
using TheNextFlow.UnityPlugins;

public class StorePage : MonoBehaviour
{
	/// <summary>
	/// Touch count from the previous frame. A touch acts only when this was 0, so a held finger
	/// fires once; mouse input leaves touchCount at 0, and GetMouseButtonDown already limits it to
	/// the press frame.
	/// </summary>
	private int lastTouchCount;
    /// <summary>
    /// Static, so it is shared by every store instance; it is true from Start until GoBack claims
    /// the exit.
    /// </summary>
    public static bool Valid=false;
	public Camera MainCamera;
	public Camera UICamera;

	/// <summary>
	/// When set before the store opens, Start slides straight to the coin panel, and closing that
	/// panel leaves the store instead of returning to props.
	/// </summary>
	public static bool GoCoinPanel=false;

	public UILabel CoinLabel;
	public UILabel CoinLabel1;
	public UILabel HintLabel;
	public UILabel BombLabel;
	public UILabel RefreshLabel;
	public UILabel TimeLabel;

	/// <summary>
	/// Props bought during this visit, which GoBack adds to a level's toolbar; add-time purchases
	/// are not counted here.
	/// </summary>
	int nHintBought=0;
	int nBombBought=0;
	int nRefreshBought=0;

	private GameObject goCoinNot;
	private PopUpWindow PopUp;
	public SpriteRenderer Mask;
	private GameObject goSupportNot;

	public GameObject BuyCoinPanel;
	public GameObject BuyPropPanel;

	/// <summary>
	/// Coins for the pack chosen by the most recent DoBuy, credited by CoinsBought; it stays 0
	/// until a pack is chosen.
	/// </summary>
	int coin2add=0;

	void Start ()
    {
		CoinLabel.text=Config.SharedConfig.MyCoin.ToString();
		CoinLabel1.text=Config.SharedConfig.MyCoin.ToString();
		HintLabel.text=Config.SharedConfig.MyHint.ToString();
		BombLabel.text=Config.SharedConfig.MyBomb.ToString();
		RefreshLabel.text=Config.SharedConfig.MyRefresh.ToString();
		TimeLabel.text=Config.SharedConfig.MyAddTime.ToString();
        Valid = true;



        if (GoCoinPanel) {
			StartCoroutine(GoBuyCoinPanel());
		}
		
		if(Config.SharedConfig.IsFullScreen){
			gameObject.transform.localScale=new Vector3(0.9f, 0.9f, 0.9f);
		}
	}
	
	void Update ()
    {
		Vector2 touchPosition = Vector2.zero;

		// Only the first touch is read, and a mouse position is taken only on the frame the button
		// goes down.
		if(Input.touchCount>0)
		touchPosition=Input.GetTouch(0).position;
		else 
		{
			if(Input.GetMouseButtonDown(0)) {
				touchPosition=Input.mousePosition;
			}
		}
        // Escape leaves before any tap is handled this frame.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            StartCoroutine(GoBack());
            return;
        }
        else if (touchPosition != Vector2.zero)
        {
            if(lastTouchCount == 0){
                // While a popup or the not-supported notice is up, only its own button responds,
                // so the store buttons beneath stay inactive.
                if(PopUp!=null || goSupportNot!=null){
                    Vector3 screenPosition = MainCamera.ScreenToWorldPoint(touchPosition);
                    // A 2D raycast with zero direction is a point test: it returns the collider
                    // under the touch's world position, if there is one.
                    var hit = Physics2D.Raycast(screenPosition, Vector2.zero);
                    lastTouchCount = Input.touchCount;
                    if(hit && PopUp!=null && hit.transform.gameObject==PopUp.OkButton){
                        SoundEffect.Instance.PlaySound(SoundEffect.Click, 0);
                        
                        // The pulse runs 0.3 s up and then 0.2 s down after a 0.3 s delay, ending
                        // at 0.5 s, when ClosePopUp removes the popup.
                        iTween.ScaleBy(PopUp.OkButton, new Vector3(1.1f, 1.1f, 1.1f), 0.3f);
                        iTween.ScaleBy(PopUp.OkButton, iTween.Hash("amount", new Vector3(0.9f, 0.9f, 0.9f), "time", 0.2f, "delay", 0.3f));
                        StartCoroutine(ClosePopUp());
                    }
                    else if(hit && hit.transform.gameObject.name=="SupportNot" && goSupportNot!=null){
                        SoundEffect.Instance.PlaySound(SoundEffect.Click, 0);
                        iTween.ScaleBy(goSupportNot, new Vector3(1.1f, 1.1f, 1.1f), 0.3f);
                        // Shrinks the notice to near zero before the 0.5 s destroy. Once
                        // destroyed, goSupportNot compares equal to null, which hands input back
                        // to the store buttons.
                        iTween.ScaleBy(goSupportNot, iTween.Hash("amount", new Vector3(0.001f, 0.001f, 0.001f), "time", 0.2f, "delay", 0.3f));

						Destroy(goSupportNot, 0.5f);
                    }
                }else{
						Vector3 screenPosition = MainCamera.ScreenToWorldPoint(touchPosition);
						RaycastHit2D hit = Physics2D.Raycast(screenPosition, Vector2.zero);
						lastTouchCount = Input.touchCount;
                    
						// The squash starts from the button's current scale and ends at 0.6 s,
						// before GoBack's 0.8 s wait runs out.
						if(hit && hit.transform.gameObject.name=="btnHomeStore"){
							SoundEffect.Instance.PlaySound(SoundEffect.Click, 0);
							GameObject goBtn=GameObject.Find("btnHomeStore");
							var originalScaleX=goBtn.transform.localScale.x; var originalScaleY=goBtn.transform.localScale.y;
							iTween.ScaleTo(goBtn, iTween.Hash("scale",  new Vector3(originalScaleX*1.1f, originalScaleY*0.9f, 1), "time", 0.2f, "delay", 0.1f));
							iTween.ScaleTo(goBtn, iTween.Hash("scale",  new Vector3(originalScaleX, originalScaleY, 1), "time", 0.3f, "delay", 0.3f));
							StartCoroutine(GoBack());
						}else if(hit && hit.transform.gameObject.name=="btnBuyHint"){
							SoundEffect.Instance.PlaySound(SoundEffect.Click, 0);
							GameObject goBtn=GameObject.Find("btnBuyHint");
							iTween.ScaleTo(goBtn, iTween.Hash("scale",  new Vector3(1.1f, 0.9f, 1), "time", 0.2f, "delay", 0.1f));
							iTween.ScaleTo(goBtn, iTween.Hash("scale",  new Vector3(1f,1f,1.2f), "time", 0.3f, "delay", 0.3f));
							BuyHint();
						}else if(hit && hit.transform.gameObject.name=="btnBuyBomb"){
							SoundEffect.Instance.PlaySound(SoundEffect.Click, 0);
							GameObject goBtn=GameObject.Find("btnBuyBomb");
							iTween.ScaleTo(goBtn, iTween.Hash("scale",  new Vector3(1.1f, 0.9f, 1), "time", 0.2f, "delay", 0.1f));
							iTween.ScaleTo(goBtn, iTween.Hash("scale",  new Vector3(1f,1f,1.2f), "time", 0.3f, "delay", 0.3f));
							BuyBomb();
						}else if(hit && hit.transform.gameObject.name=="btnBuyRefresh"){
							SoundEffect.Instance.PlaySound(SoundEffect.Click, 0);
							GameObject goBtn=GameObject.Find("btnBuyRefresh");
							iTween.ScaleTo(goBtn, iTween.Hash("scale",  new Vector3(1.1f, 0.9f, 1), "time", 0.2f, "delay", 0.1f));
							iTween.ScaleTo(goBtn, iTween.Hash("scale",  new Vector3(1f,1f,1f), "time", 0.3f, "delay", 0.3f));
							BuyRefresh();
						}else if(hit && hit.transform.gameObject.name=="btnBuyTime"){
							SoundEffect.Instance.PlaySound(SoundEffect.Click, 0);
							GameObject goBtn=GameObject.Find("btnBuyTime");
							iTween.ScaleTo(goBtn, iTween.Hash("scale",  new Vector3(1.1f, 0.9f, 1), "time", 0.2f, "delay", 0.1f));
							iTween.ScaleTo(goBtn, iTween.Hash("scale",  new Vector3(1f,1f,1.2f), "time", 0.3f, "delay", 0.3f));
							BuyAddTime();
						}else if(hit && hit.transform.gameObject.name=="storeBar"){
							ShowNoSupport();
						}else if(hit && hit.transform.gameObject.name=="BuyCoinText"){
							SoundEffect.Instance.PlaySound(SoundEffect.Click, 0);
							GameObject goBtn=GameObject.Find("BuyCoinText");
							// Target scales carry a 0.01 factor, so this object ends at 0.01,
							// 0.01, 0.012.
							iTween.ScaleTo(goBtn, iTween.Hash("scale",  new Vector3(1.1f, 0.9f, 1)*0.01f, "time", 0.2f, "delay", 0.1f));
							iTween.ScaleTo(goBtn, iTween.Hash("scale",  new Vector3(1f,1f,1.2f)*0.01f, "time", 0.3f, "delay", 0.3f));
							StartCoroutine(GoBuyCoinPanel());
						}else if(hit && hit.transform.gameObject.name=="btnCloseBuyCoin"){
							SoundEffect.Instance.PlaySound(SoundEffect.Click, 0);
							GameObject goBtn=GameObject.Find("btnCloseBuyCoin");
							iTween.ScaleTo(goBtn, iTween.Hash("scale",  new Vector3(1.1f, 0.9f, 1)*1.5f, "time", 0.2f, "delay", 0.1f));
							iTween.ScaleTo(goBtn, iTween.Hash("scale",  new Vector3(1f,1f,1.2f)*1.5f, "time", 0.3f, "delay", 0.3f));

							// When the store was opened straight to coins, closing leaves the
							// store and clears the flag for the next visit.
							if(GoCoinPanel){ 
								GoCoinPanel=false;
								StartCoroutine(GoBack());
							}
							else
							StartCoroutine(BackFromBuyCoin());
						}else if(hit && hit.transform.gameObject.name=="buy20"){
							SoundEffect.Instance.PlaySound(SoundEffect.Click, 0);
							GameObject goBtn=GameObject.Find("buy20");
							iTween.ScaleTo(goBtn, iTween.Hash("scale",  new Vector3(1.1f, 0.9f, 1), "time", 0.2f, "delay", 0.1f));
							iTween.ScaleTo(goBtn, iTween.Hash("scale",  new Vector3(1f,1f,1.2f), "time", 0.3f, "delay", 0.3f));
							// Each pack button passes its price to DoBuy, which maps the price to
							// a coin amount.
							StartCoroutine(DoBuy(20));
						}else if(hit && hit.transform.gameObject.name=="buy15"){
							SoundEffect.Instance.PlaySound(SoundEffect.Click, 0);
							GameObject goBtn=GameObject.Find("buy15");
							iTween.ScaleTo(goBtn, iTween.Hash("scale",  new Vector3(1.1f, 0.9f, 1), "time", 0.2f, "delay", 0.1f));
							iTween.ScaleTo(goBtn, iTween.Hash("scale",  new Vector3(1f,1f,1.2f), "time", 0.3f, "delay", 0.3f));
							StartCoroutine(DoBuy(15));
						}else if(hit && hit.transform.gameObject.name=="buy6"){
							SoundEffect.Instance.PlaySound(SoundEffect.Click, 0);
							GameObject goBtn=GameObject.Find("buy6");
							iTween.ScaleTo(goBtn, iTween.Hash("scale",  new Vector3(1.1f, 0.9f, 1), "time", 0.2f, "delay", 0.1f));
							iTween.ScaleTo(goBtn, iTween.Hash("scale",  new Vector3(1f,1f,1.2f), "time", 0.3f, "delay", 0.3f));
							StartCoroutine(DoBuy(6));
						}else if(hit && hit.transform.gameObject.name=="buy3"){
							SoundEffect.Instance.PlaySound(SoundEffect.Click, 0);
							GameObject goBtn=GameObject.Find("buy3");
							iTween.ScaleTo(goBtn, iTween.Hash("scale",  new Vector3(1.1f, 0.9f, 1), "time", 0.2f, "delay", 0.1f));
							iTween.ScaleTo(goBtn, iTween.Hash("scale",  new Vector3(1f,1f,1.2f), "time", 0.3f, "delay", 0.3f));
							StartCoroutine(DoBuy(3));
						}
                }
            }
        }
        // Recorded on every frame that did not return early, touch or not, so the next frame can
        // tell a new touch from a held one.
        lastTouchCount = Input.touchCount;
    }
    
	public IEnumerator GoBack(){
		// Only the first back press or home tap leaves, so bought props reach the toolbar once.
		if(!Valid) yield break;
		Valid = false;
		yield return new WaitForSeconds(0.8f);
        Valid = false;
        // A ToolBar means the store sits over a level: bought props are added to its counts and
        // the level's mask is hidden.
        GameObject goToolbar=GameObject.Find("ToolBar");
		if(goToolbar!=null){
			ToolBar toolBar=goToolbar.GetComponent<ToolBar>();
	
			toolBar.BombNumber+=nBombBought;
			toolBar.HintNumber+=nHintBought;
			toolBar.RefreshNumber+=nRefreshBought;

			Playground.Instance.IsShowingStorePage=false;
			Playground.Instance.Mask.enabled=false;
			
			// Add-time is not counted per visit, so this label is refreshed from the saved total
			// instead.
			GameObject goAddTimeLabel=GameObject.Find("AddTimeLabel");
			if(goAddTimeLabel!=null){
				UILabel addTimeLabel=goAddTimeLabel.GetComponent<UILabel>();
				if(addTimeLabel!=null){
					addTimeLabel.text=Config.SharedConfig.MyAddTime.ToString();
				}
			}
		}else{
			// With no toolbar, an object named bg carrying MainMenu leads back to the menu.
			// Otherwise the game scene is reactivated and the action recorded in lastButton is
			// replayed: booster 1 to 4, or the no-moves popup for 5.
			GameObject goMainMenu=GameObject.Find("bg");
			if(goMainMenu!=null){
				MainMenu mainMenu=goMainMenu.GetComponent<MainMenu>();
				if(mainMenu!=null){
					mainMenu.currentPage=MainMenu.Page.Main;
					mainMenu.BackToHome();
				}
			}else{
				GameObject goGameScene=GameObject.Find("GameScene");
				GameScene gameScene=goGameScene.GetComponent<GameScene>();
				gameScene.gamePools.gameObject.SetActive(true);
				gameScene.backgroundTiles.SetActive(true);
				if(GameScene.lastButton==1){
					gameScene.OnBooster1ButtonPressed();
				}
				if(GameScene.lastButton==2){
					gameScene.OnBooster2ButtonPressed();
				}
				if(GameScene.lastButton==3){
					gameScene.OnBooster3ButtonPressed();
				}
				if(GameScene.lastButton==4){
					gameScene.OnBooster4ButtonPressed();
				}
				if(GameScene.lastButton==5){
					gameScene.OpenNoMovesOrTimePopup();
				}
			}
		}
        
        
        Destroy(GameObject.Find("StorePageCamera"), 0.1f);
		Destroy(GameObject.Find("StoreBack"), 0.1f);
		Destroy(GameObject.Find("StoreUIRoot"), 0.1f);
	}
	
	public void BuyHint(){
		// The check is strictly less than, so exactly 10 coins still buys a hint and leaves 0;
		// bombs and refreshes cost 30.
		if(Config.SharedConfig.MyCoin<10){
			ShowCoinNotEnough();
			return;
		}
		Config.SharedConfig.MyCoin-=10;
		Config.SharedConfig.MyHint+=1;
		nHintBought++;
		
		CoinLabel.text=Config.SharedConfig.MyCoin.ToString();
		HintLabel.text=Config.SharedConfig.MyHint.ToString();
	}
	
	public void BuyBomb(){
		if(Config.SharedConfig.MyCoin<30){
			ShowCoinNotEnough();
			return;
		}
		Config.SharedConfig.MyCoin-=30;
		Config.SharedConfig.MyBomb+=1;
		nBombBought++;
		
		CoinLabel.text=Config.SharedConfig.MyCoin.ToString();
		BombLabel.text=Config.SharedConfig.MyBomb.ToString();
	}
	
	public void BuyRefresh(){
		if(Config.SharedConfig.MyCoin<30){
			ShowCoinNotEnough();
			return;
		}
		Config.SharedConfig.MyCoin-=30;
		Config.SharedConfig.MyRefresh+=1;
		nRefreshBought++;

		CoinLabel.text=Config.SharedConfig.MyCoin.ToString();
		RefreshLabel.text=Config.SharedConfig.MyRefresh.ToString();
	}
	
	public void BuyAddTime(){
		// Add-time costs 90 and, unlike the other props, is not tallied for the toolbar.
		if(Config.SharedConfig.MyCoin<90){
			ShowCoinNotEnough();
			return;
		}
		Config.SharedConfig.MyCoin-=90;
		Config.SharedConfig.MyAddTime+=1;
		
		CoinLabel.text=Config.SharedConfig.MyCoin.ToString();
		TimeLabel.text=Config.SharedConfig.MyAddTime.ToString();
	}
	
	public void ShowCoinNotEnough(){
		// With in-app purchase on, the OK button leads to the coin panel; without it, the dialog
		// only informs.
		if(Config.SharedConfig.SupportIAP){
			MobileNativePopups.OpenAlertDialog(Config.SharedConfig.IsChinese?"金币不足":"Not enough coins", Config.SharedConfig.IsChinese?"您的金币不足，你可以去金币商店去购买金币。":"You don't have enough coins. You can buy coins in the coin store.", Config.SharedConfig.IsChinese?"好的":"OK", () => { 
				 StartCoroutine(GoBuyCoinPanel());
			});
		}else{
			MobileNativePopups.OpenAlertDialog(Config.SharedConfig.IsChinese?"金币不足":"Not enough coins", Config.SharedConfig.IsChinese?"您的金币不足，请赚取更多金币后再来购买道具！游戏通关、抽奖都可以获得金币哦...":"You don't have enough coins. Clear levels or spin the lucky wheel to earn more, then come back!", Config.SharedConfig.IsChinese?"好的":"OK", () => { 
				
			});
		}
	}

	/// <summary>
	/// The 0.5 s wait matches the OK button's pulse, and clearing PopUp returns Update to the store
	/// buttons.
	/// </summary>
	public IEnumerator ClosePopUp(){
		yield return new WaitForSeconds(0.5f);
		Destroy(goCoinNot, 0.01f);
		PopUp=null;
		Mask.enabled=false;
	}

	public void ShowNoSupport(){
		// Parented under StoreBack, so destroying StoreBack in GoBack removes the notice too; the
		// name SupportNot is what Update's raycast checks.
		goSupportNot=(GameObject)Instantiate(Resources.Load("Prefabs/FunctionNot"));
		goSupportNot.transform.parent=GameObject.Find("StoreBack").transform;
		goSupportNot.name="SupportNot";
	}
	
	public IEnumerator GoBuyCoinPanel(){
		// Without in-app purchase the panels never move, and a dialog explains why.
		if(!Config.SharedConfig.SupportIAP){
			if(Config.SharedConfig.IsChinese){
				MobileNativePopups.OpenAlertDialog("金币不足", "暂不支持购买金币！您可以通过玩游戏、抽奖获得金币哦...", "好的", () => { 
				});
			}else{
				MobileNativePopups.OpenAlertDialog("Not available now.", "Buying coins is not supported in your region now", "OK", () => { 
				});
			}
			yield break;
		}
		
		yield return new WaitForSeconds(0.5f);
		// The prop panel slides left to -12 as the coin panel arrives at 0; BackFromBuyCoin
		// reverses both moves.
		iTween.MoveTo(BuyPropPanel, new Vector3(-12f, 0f, 0f), 0.5f);
		iTween.MoveTo(BuyCoinPanel, new Vector3(0f, 0f, 0f), 0.5f);
	}
	
	public IEnumerator BackFromBuyCoin(){
		yield return new WaitForSeconds(0.5f);
		iTween.MoveTo(BuyPropPanel, new Vector3(0f, 0f, 0f), 0.5f);
		iTween.MoveTo(BuyCoinPanel, new Vector3(12f, 0f, 0f), 0.5f);
	}

	public IEnumerator DoBuy(int price){
		yield return new WaitForSeconds(0.2f);
		Debug.Log("购买金币"+price+"元");
		
		// Prices map to packs: 3 gives 96, 6 gives 199, 15 gives 599 and 20 gives 999 coins. Any
		// other price keeps the previous amount.
		if(price==3){
			coin2add=96;
		}else if(price==6){
			coin2add=199;
		}else if(price==15){
			coin2add=599;
		}else if(price==20){
			coin2add=999;
		}
		
		// Calls doPay with the price on the current Android activity through JNI. No coins are
		// added here; that waits for CoinsBought.
		if(price!=0){
			using(AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer")){
	            using(AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity")){
						currentActivity.Call("doPay", price);
	            }
			}
		}
	}
	
	/// <summary>
	/// Credits whatever amount DoBuy last stored and refreshes both coin labels; called before any
	/// DoBuy, it adds 0.
	/// </summary>
	public void CoinsBought(){
		Config.SharedConfig.MyCoin+=coin2add;
		CoinLabel.text=Config.SharedConfig.MyCoin.ToString();
		CoinLabel1.text=Config.SharedConfig.MyCoin.ToString();
		
		MobileNativePopups.OpenAlertDialog("购买金币成功", ""+coin2add+"金币已经放入您的账户，可以购买道具啦!", "好的", () => { 
			
		});
	}
}
