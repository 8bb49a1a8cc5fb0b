using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DarkArtsStudios.ScreenshotCreator.Runtime;

public class GUIController : SingletonBehaviour<GUIController>
{
	// Menu GameObjects
	public GameObject panelMenu;
	public GameObject panelBuyMenu;
	public GameObject panelBuyCrashProtections;
	public GameObject panelGame;
	public GameObject panelGameMode;
	public GameObject panelPause;
	public GameObject panelSummary;
	
	public GameObject[] bikeFrames;
	
	// Summary GameObjects
	public UILabel summaryScore;
	public UILabel summaryTime;
	public UILabel summaryKm;
	public UILabel summaryTopSpeed;
	
	public Camera guiCamera;
	
	public GUIBike[] animators;
	
	public Mode[] modes;

	[SerializeField] public GameObject ButtonLstCar;
	[SerializeField] public GameObject LoadingLstCar;

	string productId = string.Empty;
    void Awake()
    {
        DisableAllPanels();

        panelMenu.SetActive(true);

		GameManager.instance.selectedMotor = 0;

		ShowBikeFrame ();

        UpdateSelectedBike();

		SetUnLock (0);

        GameManager.onGameStartEvent += OnStart;
		
    }

    public void OpenMainMenu(){

        DisableAllPanels();

		ShowBikeFrame ();

        panelMenu.SetActive(true);

        UpdateSelectedBike();

		SetUnLock (0);

        GameManager.onGameStartEvent -= OnStart;
        GameManager.onGameStartEvent += OnStart;

    }

	void Start()
	{
		AdsManager.instance.ShowAd(AdsManager.AdPlacement.Banner);
		PaymentManager.init();
	}
	public void RestorePurchases()
	{
	}
	
	public void FreeGames()
	{
	}
	
	void DisableAllPanels()
	{
		panelMenu.SetActive(false);
		panelGame.SetActive(false);
		panelPause.SetActive(false);
		panelSummary.SetActive(false);
		panelGameMode.SetActive(false);
	}

	public void DisplayBuyMenu()
	{
		panelBuyMenu.SetActive(true);
	}
	
	public void HideBuyMenu()
	{
		panelBuyMenu.SetActive(false);
	}
	
	public void UnlockAllCars()
	{
		for(int i =0; i<GameManager.instance.unlockedAstronauts.Length;i++)
		{
			GameManager.instance.UnlockAstronaut(i);
			SetUnLock (i);
		}
	}
	public void BuyUnlockAllCars()
	{
		productId = "com.telvatec.selfbalancescooterracing.free.unlockCar";
	}
	#if UNITY_IPHONE
	void onAaaClose( IOSDialogResult result )
	{
		switch ( result )
		{
		case IOSDialogResult.YES:
			Debug.Log( "Yes button pressed" );
			PaymentManager.buyItem(productId);
			break;
		case IOSDialogResult.NO:
			Debug.Log( "No button pressed" );
			break;
		}
		
		HideBuyMenu();
	}
	#endif

	public void ShowBuyCrashProtections()
	{
		Invoke("HideBuyCrashProtections",8);
		Invoke("DoGameOver",8);
		HideBuyCrashProtections();
	}
	
	public void HideBuyCrashProtections()
	{
		CancelInvoke("HideBuyCrashProtections");
		CancelInvoke("DoGameOver");
		panelBuyCrashProtections.SetActive(false);
		DoGameOver();
	}
	
	public void HideBuyCrashProtectionsNoGameOver() 
	{
		CancelInvoke("HideBuyCrashProtections");
		CancelInvoke("DoGameOver");
		panelBuyCrashProtections.SetActive(false);
	}

	public void Buy3CrashProtections()
	{
		productId = "com.telvatec.selfbalancescooterracing.free.threeProtections";
	}
	public void BuyUnlimitedCrashProtections()
	{
		productId = "com.telvatec.selfbalancescooterracing.free.unlimitedProtection";
	}
	
	#if UNITY_IPHONE
	void onBbbClose( IOSDialogResult result )
	{
		switch ( result )
		{
		case IOSDialogResult.YES:
			Debug.Log( "Yes button pressed" );
			PaymentManager.buyItem(productId);
			break;
		case IOSDialogResult.NO:
			Debug.Log( "No button pressed" );
			Time.timeScale = 1;
			break;
		}
	}
	#endif
	
	void OnStart()
	{
		DisableAllPanels();
		
		guiCamera.orthographicSize = 0;
		
		panelMenu.SetActive(false);
		panelGame.SetActive(true);
		StartCoroutine(ZoomCamera());
	}
	
	public void OpenGameMode() {

		AdsManager.instance.ShowAd(AdsManager.AdPlacement.MainMenu);
		
		DisableAllPanels();

		panelGameMode.SetActive(true);
		
	}
	
	IEnumerator ZoomCamera()
	{
		float time = 0;
		float length = 1;
		
		while (time <= length)
		{
			time += Time.fixedDeltaTime;
			guiCamera.orthographicSize = time/length;
			yield return new WaitForFixedUpdate();
		}
		
		guiCamera.orthographicSize = 1;
	}
	
	public void ResetPlayer()
	{
		Vector3 forward = GameManager.instance.bike.transform.forward*-3;
		GameManager.instance.bike.transform.position += forward;
		GameManager.instance.bikeBehaviour.speed = 0;
		GameManager.instance.bikeBehaviour.dead = false;
		GameManager.instance.bikeBehaviour.animator.SetBool("dead", false);
		
		Resume();
	}
	
	public void GameOver()
	{
		if (PlayerStats.instance.checkPointTime <= 0)
		{
			DoGameOver();
			return;
		}
		else if (GameManager.instance.CrashProtections == -1)
		{
			CancelInvoke("ResetPlayer");
			Invoke("ResetPlayer", 1);
			return;
		}
		else if (GameManager.instance.CrashProtections > 0)
		{
			GameManager.instance.CrashProtections--;
			CancelInvoke("ResetPlayer");
			Invoke("ResetPlayer", 1);
			return;
		}
		else if (GameManager.instance.CrashProtections == 0)
		{
			ShowBuyCrashProtections();
			return;
		}
	}
	
	void DoGameOver()
	{
		AdsManager.instance.ShowAd (AdsManager.AdPlacement.GameOver);
		AdsManager.instance.ShowAd (AdsManager.AdPlacement.Banner);
		
		panelGame.SetActive(false);
		panelSummary.SetActive(true);
		GameManager.instance.EndGame();
		
		summaryScore.text = (PlayerStats.instance.score + PlayerStats.instance.totalTime + PlayerStats.instance.topSpeed).ToString("0");
		summaryKm.text = (PlayerStats.instance.score / 1000).ToString("0.00");
		summaryTopSpeed.text = (PlayerStats.instance.topSpeed * 1.6f).ToString("0");
		summaryTime.text = PlayerStats.instance.displayMinutes + ":" + PlayerStats.instance.displaySeconds.ToString("00");
	}
	
	public void Pause()
	{
		panelGame.SetActive(false);
		panelPause.SetActive(true);
		
		GameManager.instance.PauseGame();
	}
	
	public void Resume()
	{
		panelPause.SetActive(false);
		panelGame.SetActive(true);
		
		GameManager.instance.ResumeGame();
	}
	
	public void Restart()
	{
		panelPause.SetActive(false);
		panelSummary.SetActive(false);
		panelGame.SetActive(true);
		
		GameManager.instance.Restart();	
	}
	
	public void MainMenu()
	{
		panelPause.SetActive(false);
		panelSummary.SetActive(false);
		panelMenu.SetActive(true);
		
		UpdateSelectedBike();
		
		GameManager.instance.EndGame();
		
		AdsManager.instance.ShowAd(AdsManager.AdPlacement.Banner);
	}
	
	public void UpdateSelectedBike()
	{
		for (int i = 0; i < animators.Length; i++)
		{
			if (i == GameManager.instance.selectedMotor)
			{
				animators [i].animator.SetBool("selected", true);
			}
			else
			{
				animators [i].animator.SetBool("selected", false);
			}
		}
	}
	
	public void ShowRewardAds()
	{
	}

	public void PreviousCar()
	{
		if(GameManager.instance.selectedMotor >= 0)
		{
			LoadingLstCar.transform.FindChild("Bike " + GameManager.instance.selectedMotor).gameObject.SetActive(false);
			LoadingLstCar.transform.FindChild("select " + GameManager.instance.selectedMotor).gameObject.SetActive(false);

			GameManager.instance.selectedMotor--;

			if(GameManager.instance.selectedMotor < 0)
			{
				GameManager.instance.selectedMotor = GameManager.instance.unlockedAstronauts.Length-1;
			}

			LoadingLstCar.transform.FindChild("Bike " + GameManager.instance.selectedMotor).gameObject.SetActive(true);
			LoadingLstCar.transform.FindChild("select " + GameManager.instance.selectedMotor).gameObject.SetActive(true);

			GameManager.instance.OnMotorSelect(GameManager.instance.selectedMotor);
			GUIController.instance.UpdateSelectedBike();

			SetUnLock (GameManager.instance.selectedMotor);
		}
	}

	void ShowBikeFrame()
	{
		foreach(GameObject frame in bikeFrames)
			frame.SetActive(false);
		
		bikeFrames [GameManager.instance.selectedMotor].SetActive(true);
	}

	public void NextCar()
	{
		if(GameManager.instance.selectedMotor <= GameManager.instance.unlockedAstronauts.Length-1)
		{

			GameManager.instance.selectedMotor = 0;
			
			ShowBikeFrame();

			GameManager.instance.OnMotorSelect(GameManager.instance.selectedMotor);
			GUIController.instance.UpdateSelectedBike();
			
			SetUnLock (GameManager.instance.selectedMotor);
		}
	}

	public void NextCar2()
	{
		if(GameManager.instance.selectedMotor <= GameManager.instance.unlockedAstronauts.Length-1)
		{
			
			GameManager.instance.selectedMotor = 1;
			
			ShowBikeFrame();

			GameManager.instance.OnMotorSelect(GameManager.instance.selectedMotor);
			GUIController.instance.UpdateSelectedBike();
			
			SetUnLock (GameManager.instance.selectedMotor);
		}	
	}

	public void NextCar3()
	{
		if(GameManager.instance.selectedMotor <= GameManager.instance.unlockedAstronauts.Length-1)
		{
			
			GameManager.instance.selectedMotor = 2;
			
			ShowBikeFrame();

			GameManager.instance.OnMotorSelect(GameManager.instance.selectedMotor);
			GUIController.instance.UpdateSelectedBike();
			
			SetUnLock (GameManager.instance.selectedMotor);
		}	
	}

	public void NextCar4()
	{
		if(GameManager.instance.selectedMotor <= GameManager.instance.unlockedAstronauts.Length-1)
		{
			
			GameManager.instance.selectedMotor = 3;
			
			ShowBikeFrame();

			GameManager.instance.OnMotorSelect(GameManager.instance.selectedMotor);
			GUIController.instance.UpdateSelectedBike();
			
			SetUnLock (GameManager.instance.selectedMotor);
		}	
	}
	
	public void NextCar5()
	{
		if(GameManager.instance.selectedMotor <= GameManager.instance.unlockedAstronauts.Length-1)
		{
			
			GameManager.instance.selectedMotor = 4;
			
			ShowBikeFrame();

			GameManager.instance.OnMotorSelect(GameManager.instance.selectedMotor);
			GUIController.instance.UpdateSelectedBike();
			
			SetUnLock (GameManager.instance.selectedMotor);
		}	
	}


	 void SetUnLock(int index)
	{
		ButtonLstCar.transform.FindChild("Button - Unlock").gameObject.SetActive(!GameManager.instance.unlockedAstronauts[index]);
		LoadingLstCar.transform.FindChild ("Bike " + index).gameObject.transform.FindChild ("Label").gameObject.SetActive(!GameManager.instance.unlockedAstronauts[index]);
	}
	
	#region Nested Classes
	[System.Serializable]
	public class GUIBike
	{
		public Animator animator;
	}
	[System.Serializable]
	public class Mode
	{
		public GameObject band;
		public GameObject startPoint;
		public GameObject checkPoint;
		public GameObject scene;
	}
	#endregion
}
