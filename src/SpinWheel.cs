/*
 * Runs a one-shot prize wheel. StartSpin plays the button animation and, half a second later,
 * DoSpin gives the wheel a random push. FixedUpdate integrates that push against drag until the
 * wheel settles away from a sector edge. Stop maps the final angle to one of eight prizes: the
 * retry sector re-arms the wheel, and any other sector shows the prize, its text and the claim and
 * close buttons. GetPrize credits Config.SharedConfig and closes, while DoClose closes without
 * crediting; both end in Close, which returns to the main menu.
 */
using UnityEngine;
using System.Collections;

public class SpinWheel : MonoBehaviour {
	public GameObject SpinButton;
	public GameObject CancelButton;
	public GameObject Wheel;
	public GameObject Prize1;
	public GameObject Prize2;
	public GameObject Prize3;
	public GameObject Prize4;
	public GameObject Prize5;
	public GameObject Prize6;
	public GameObject Prize7;
	public GameObject Prize8;
	public GameObject BtnGetPrize;
	public GameObject BtnGetPrizeByVideo;
	
	public UILabel TextAfterSpin;
	public UILabel TextGetPriceDone;
	
	/// <summary>
	/// Degrees added to totalAngle on each fixed step.
	/// </summary>
	float speed=0f;
	/// <summary>
	/// Accumulated rotation in degrees, never reset, so a retry spin continues from where the last
	/// one stopped and Stop reads the prize from the running total.
	/// </summary>
	float totalAngle=0f;
	float force;
	float forceTime;
	float currentTime;
	
	/// <summary>
	/// spining keeps FixedUpdate integrating, while spined marks the spin as used so StartSpin
	/// refuses another; only the retry sector clears spined.
	/// </summary>
	bool spining=false;
	
	GameObject CurrentPrize;
	bool spined=false;
	/// <summary>
	/// Starts at 7, the no-reward slot, which has no case in GetPrize, so claiming before any stop
	/// credits nothing.
	/// </summary>
	int prizeIndex=7;
	// Use this for initialization
	void Start () {
		
	}
	
	void FixedUpdate () {
		if(!spining)return;
		// For the first forceTime seconds each step adds force, and after that only drag acts; at
		// a 0.02 s fixed step that is about ten pushes of 1 to 4 degrees each.
		if(currentTime <= forceTime){
			speed += force;
		}else{
			// Below 0.1 degree per step the wheel is nearly at rest, so it either stops here or
			// keeps creeping out of an edge zone.
			if(speed<0.1f){
				// Hundredths of a degree past the point 5 degrees before a sector's edge: under 1000, the
				// pointer is within 5 degrees of the edge and is nudged on rather than stopped there.
				int edgeOffset=((int)(totalAngle*100)+2750)%4500;
				// Example: totalAngle 22 gives 4950 % 4500 = 450 and is nudged, while 30 gives
				// 5750 % 4500 = 1250 and stops in sector 1.
				if(edgeOffset<1000){
					// Together with the drag below this nets slight growth, e.g. 0.09 becomes
					// 0.0927 and then 0.0908 after drag, so the wheel creeps on until it leaves
					// the zone.
					speed*=1.03f;
				}else{
					// Clearing spining before DoStop makes later steps skip integration, and with
					// speed at 0 the rest of this step leaves the angle unchanged.
					speed=0f;
					spining=false;
					DoStop();
					Debug.LogWarning(""+currentTime+": Speed = "+speed+", Angle = "+totalAngle);
				}
			}
		}
		
		// Quadratic plus linear drag: at speed 20 it loses 0.4 + 0.4 and becomes 19.2.
		speed=speed-0.001f*speed*speed-0.02f*speed;
		totalAngle+=speed;
		Wheel.transform.rotation = Quaternion.AngleAxis(-totalAngle, new Vector3(0,0,1)); 
		// Inside FixedUpdate, Time.deltaTime returns the fixed step, so currentTime counts physics
		// time.
		currentTime+=Time.deltaTime;
	}
	
	public void DoSpin(){
		currentTime=0f;
		forceTime=0.2f;
		// Float Random.Range picks a push between 1 and 4 degrees per step, the only random input
		// to where the wheel lands.
		force=Random.Range(1f,4f);
		
		spining=true;
		spined=true;
	}
	
	public IEnumerator StartSpin(){
		// Returns at once while a spin is used, until the retry sector clears spined.
		if(spined) yield break;
		SpinButton.GetComponent<Animator>().Play("BtnClicked");
		yield return new WaitForSeconds(0.5f);
		DoSpin();
	}
	
	public void DoStop(){
		StartCoroutine(Stop());
	}
	
	public IEnumerator Stop(){
		yield return new WaitForSeconds(0.2f);
		GameObject[] prizes=new GameObject[8];
		prizes[0]=Prize1;
		prizes[1]=Prize2;
		prizes[2]=Prize3;
		prizes[3]=Prize4;
		prizes[4]=Prize5;
		prizes[5]=Prize6;
		prizes[6]=Prize7;
		prizes[7]=Prize8;
		
		// Sector k is centred on 45k degrees: totalAngle 400 gives 8.89, which rounds to 9, and 9
		// % 8 = 1, so Prize2 wins.
		prizeIndex = Mathf.RoundToInt(totalAngle/45) % prizes.Length;
		// Sector 2 awards nothing. It shines and clears spined so StartSpin works again, and
		// CurrentPrize and the text stay as they were.
		if(prizeIndex==2){
			Prize3.GetComponent<Animator>().Play("RetryShine");
			spined=false;
		}else{
			CurrentPrize=prizes[prizeIndex];
			
			iTween.ScaleTo(CurrentPrize, new Vector3(1.1f, 1.1f, 1.1f), 0.2f);
			yield return new WaitForSeconds(0.2f);
			iTween.ScaleTo(CurrentPrize, new Vector3(1f, 1f, 1f), 0.2f);
			yield return new WaitForSeconds(0.2f);
			gameObject.GetComponent<Animator>().Play("WheelDisappear");
			iTween.ScaleTo(CurrentPrize, new Vector3(3f, 3f, 3f), 1.5f);
			iTween.MoveTo(CurrentPrize, new Vector3(0f, 0f, 0f), 1.3f);
			iTween.RotateTo(CurrentPrize, new Vector3(0f, 0f, 0f), 1f);
			
			// Every prize except the winner is hidden by zero scale.
			for(int a=0;a<prizes.Length;a++){
				if(a!=prizeIndex){
					prizes[a].transform.localScale=new Vector3(0,0,0);
				}
			}
			GameObject.Find("LabelPrize").transform.localScale=new Vector3(0,0,0);
			GameObject.Find("PrizeArrowPNG").GetComponent<SpriteRenderer>().sortingOrder=101;
			GameObject.Find("PrizeArrowShadow").GetComponent<SpriteRenderer>().sortingOrder=100;
			
			// Entries follow prize indices and match GetPrize's switch: 0 and 3 are coins, and 7
			// is no reward.
			string[] Texts=new string[]{
				Config.SharedConfig.IsChinese?"恭喜你获得奖励：\r\n+188金币!!!":"Congratulations on your reward: \r\n+188 gold coins!!!", 
				Config.SharedConfig.IsChinese?"恭喜你获得奖励：\r\n加时间道具一个!!!":"Congratulations on your reward:\r\nAdd time props!!!",
				Config.SharedConfig.IsChinese?"再试一次":"try again", 
				Config.SharedConfig.IsChinese?"恭喜你获得奖励：\r\n+88金币!!!":"Congratulations on your reward:\r\n+88 gold coin!!!", 
				Config.SharedConfig.IsChinese?"恭喜你获得奖励：\r\n敲除道具两个!!!":"Congratulations on your reward:\r\n knock out two items!!!", 
				Config.SharedConfig.IsChinese?"恭喜你获得奖励：\r\n重排道具一个!!!":"Congratulations on your reward:\r\nRearrange your props!!!",
				Config.SharedConfig.IsChinese?"恭喜你获得奖励：\r\n炸弹道具一个!!!":"Congratulations on your reward:\r\n Bomb props!!!", 
				Config.SharedConfig.IsChinese?"很遗憾你没有获得奖励\r\n明天再来碰碰运气吧！":"I'm sorry you didn't get rewarded\r\ntake a chance tomorrow!"
			};
			
			TextAfterSpin.text=Texts[prizeIndex];
			yield return new WaitForSeconds(1f);
			
			iTween.MoveTo(TextAfterSpin.gameObject, new Vector3(0f, TextAfterSpin.gameObject.transform.position.y, 0f), 0.6f);
			
			// Sector 7 gives nothing, so the claim button stays out and the cancel label reads
			// Close instead of Give Up.
			if(prizeIndex!=7)
				iTween.MoveTo(BtnGetPrize, new Vector3(0f, BtnGetPrize.transform.position.y, 0f), 0.6f);
			
			if(prizeIndex==7){
				GameObject.Find("GiveUp").GetComponent<UILabel>().text=Config.SharedConfig.IsChinese?"关闭窗口":"Close";
			}else{
				GameObject.Find("GiveUp").GetComponent<UILabel>().text=Config.SharedConfig.IsChinese?"放弃奖励":"Give Up";
			}
			
			// Cancel is placed 2 units below the claim button's y, even when that button was not
			// moved in.
			iTween.MoveTo(CancelButton, new Vector3(0f, BtnGetPrize.transform.position.y-2f, 0f), 0.6f);
			
			// The shown text doubles as the analytics event label.
			Umeng.Analytics.Event("Spinned", Texts[prizeIndex]);
		}
	}

	public void DoClose(){
		CancelButton.GetComponent<Animator>().Play("BtnClicked");
		StartCoroutine(Close());
	}

	IEnumerator Close(){
		yield return new WaitForSeconds(0.4f);
		// Stop has already played WheelDisappear for a won prize, so the animation plays here only
		// when spined is false: before any spin, or after a retry.
		if(!spined){
			gameObject.GetComponent<Animator>().Play("WheelDisappear");
			Destroy(gameObject, 0.55f);
		}else{
			Destroy(gameObject, 0.55f);
		}
		// This 0.5 s wait is shorter than the 0.55 s destroy delay, so the menu calls run before
		// the object and this coroutine are destroyed; a longer wait would skip them.
		yield return new WaitForSeconds(0.5f);
		MainMenu.Instance.SetLottoDone();
		MainMenu.Instance.BackToHome();
	}

	public void GetPrize(){
		BtnGetPrize.GetComponent<Animator>().Play("BtnClicked");
		iTween.MoveTo(TextGetPriceDone.gameObject, new Vector3(0f, TextGetPriceDone.gameObject.transform.position.y, 0f), 0.5f);
		iTween.MoveTo(CurrentPrize, new Vector3(15f, CurrentPrize.transform.position.y, 0f), 0.5f);
		// Indices 2 and 7 have no case, so nothing is credited for them.
		switch(prizeIndex){
			case 0:
				Config.SharedConfig.MyCoin+=188;
				break;
			case 1:
				Config.SharedConfig.MyAddTime+=1;
				break;
			case 3:
				Config.SharedConfig.MyCoin+=88;
				break;
			case 4:
				Config.SharedConfig.MyHint+=2;
				break;
			case 5:
				Config.SharedConfig.MyRefresh+=1;
				break;
			case 6:
				Config.SharedConfig.MyBomb+=1;
				break;
			
		}
		// Claimed: a second tap before the wheel closes finds no prize to credit.
		prizeIndex=7;
		 
		StartCoroutine(Close());
	}
}
