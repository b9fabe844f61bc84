/*
 * Shows the result screen after a stunt-race flight and submits the grade or saves the aircraft,
 * depending on the mode. Start loads the grade template, fills the score texts and upload objects
 * from the static StuntRace results, adds the contest settings, then wires the buttons. In
 * sessions with two flights, SwitchByFlyCount stores the first run in StaticHolder and, on the
 * second run, compares both runs and keeps the better one for submission. Submission goes through
 * the Get coroutines, whose responses DataChange turns into the next scene or the comparison
 * panel. Outside simulation, the aircraft can be saved to a hangar slot by uploading a screenshot
 * and then the aircraft JSON.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using Rewired;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using System;

public class StuntRaceScoreDisplay : MonoBehaviour
{
	public Text titleText;
	public Text _flightTimeText;
	public Text _punishTimeText;
	public Text _failTimeText;
	public Text _scoreText;
	public Text accountText;
	public GameObject spot;

	public int playerId;
	Player player;

	/// <summary>
	/// Read by GetWay, which picks the action from the name of the object this hit refers to.
	/// </summary>
	RaycastHit hit;


	public Sprite[] ButtonSprits;

	public LoadSceneManage _loadSceneManage;

	/// <summary>
	/// Replaced as a whole by LoadGradeData, then filled with totals by ShowScore and with task and
	/// track by FillGradeData before submission.
	/// </summary>
	public AircraftGrade currentGrade = new AircraftGrade();

	/// <summary>
	/// Receives id, score and time in ShowScore. On a second run it may be replaced by the first
	/// run's stored copy if that run was better.
	/// </summary>
	public PlaneUploadData planeUploadData = new PlaneUploadData();
	public PlaneUploadDataVR planeUploadDataVR = new PlaneUploadDataVR();
	public GameObject indexObj;
	public GameObject pointObj;

	public Button submitGradeButton;
	public Button BackToEditor;
	public Button SavePlane;
	public GameObject PlaneNamePanelBG;
	public InputField InputField_Name;
	public GameObject SelectSlotPanel;

	[Space(20)]
	[Header("两次成绩对比界面")]
	public GameObject RecordPanel;
	public Transform FirstBox;
	public Transform FirstTableBody;
	public Transform FirstPoint;
	public GameObject FirstBestLogo;
	public Text ScoreFirst;
	public Text TotalTimeFirst;
	public Text FlyTimeFirst;
	public Text PunishTimeFirst;

	public Transform SecondBox;
	public Transform SecondTableBody;
	public Transform SecondPoint;
	public GameObject SecondBestLogo;
	public Text ScoreSecond;
	public Text TotalTimeSecond;
	public Text FlyTimeSecond;
	public Text PunishTimeSecond;

	public GameObject ItemPrefab;

	public Sprite PointRed;
	public Sprite PointGrey;
	public Button Back;
	/// <summary>
	/// Hangar slot chosen in the slot panel, 1 to 5. Stays 1 if the user never presses a slot
	/// button.
	/// </summary>
	private int selectSlotIndex = 1;
	/// <summary>
	/// The order matters: LoadGradeData replaces currentGrade, so it must run before ShowScore
	/// writes the totals into it. FillGradeData publishes planeUploadData, so it must run after
	/// ShowScore has filled that object.
	/// </summary>
	void Start()
	{
		// 检查是否在仿真模式下，如果是才加载成绩数据
		if (StaticHolder.IsInSimulation)
		{
			LoadGradeData();
		}
		ShowScore();
		if (StaticHolder.IsInSimulation)
		{
			FillGradeData();
		}
		player = ReInput.players.GetPlayer(playerId);
		// 根据模式设置按钮状态和文本
		if (StaticHolder.IsInSimulation)
		{
			// 仿真模式：显示提交成绩按钮，隐藏返回编辑器按钮和保存飞机按钮
			submitGradeButton.gameObject.SetActive(true);
			BackToEditor.gameObject.SetActive(false);
			SavePlane.gameObject.SetActive(false);
		}
		else
		{
			// 非仿真模式：隐藏提交成绩按钮，显示返回编辑器按钮
			submitGradeButton.gameObject.SetActive(false);
			BackToEditor.gameObject.SetActive(true);
            
			// 设置按钮文本
			BackToEditor.transform.Find("Text").GetComponent<Text>().text = "返回";
            
			// 如果目标是EditPlane，且不是飞行器编辑模式，则显示保存飞机按钮
			if (PersistentSingleton<SceneRecorder>.Instance.GetSelect2DGOBackTarget() == SceneEnum.EditPlane)
			{
				// 飞行器编辑模式时不显示保存按钮
				if (StaticHolder.projectEnum == ProjectEnum.AircraftEditor)
				{
					// When the save button is hidden, the back button is moved to x = 0 so it sits
					// centred alone.
					SavePlane.gameObject.SetActive(false);
					// 使用局部坐标，在父对象坐标系中居中按钮（x=0，y和z保持不变）
					BackToEditor.transform.localPosition = new Vector3(0f, BackToEditor.transform.localPosition.y, BackToEditor.transform.localPosition.z);
				}
				else
				{
					// 非飞行器编辑模式时显示保存按钮
					SavePlane.gameObject.SetActive(true);
				}
			}
			else
			{
				SavePlane.gameObject.SetActive(false);
				// 使用局部坐标，在父对象坐标系中居中按钮（x=0，y和z保持不变）
				BackToEditor.transform.localPosition = new Vector3(0f, BackToEditor.transform.localPosition.y, BackToEditor.transform.localPosition.z);
			}
		}
        
		// 添加按钮点击事件监听
		BackToEditor.onClick.AddListener(OnClickBackToEditor);
		SavePlane.onClick.AddListener(SavePlaneToHanger);
		submitGradeButton.onClick.AddListener(OnClickSubmitGrade);
		PlaneNamePanelBG.transform.Find("PlaneNamePanel/Save").GetComponent<Button>().onClick.AddListener(() =>
		{
			showHanegerPlanes();
		});
		PlaneNamePanelBG.transform.Find("PlaneNamePanel/close").GetComponent<Button>().onClick.AddListener(() =>
		{
			PlaneNamePanelBG.SetActive(false);
		});
		// Save opens the confirmation box and disables Save and all five slot buttons so the
		// choice can't change while the box is open. Close undoes both.
		SelectSlotPanel.transform.Find("Save").GetComponent<Button>().onClick.AddListener(() =>
		{
			SelectSlotPanel.transform.Find("AgreeSavebg").gameObject.SetActive(true);
			SelectSlotPanel.transform.Find("Save").GetComponent<Button>().enabled = false;
			SelectSlotPanel.transform.Find("Btn01").GetComponent<Button>().enabled = false;
			SelectSlotPanel.transform.Find("Btn02").GetComponent<Button>().enabled = false;
			SelectSlotPanel.transform.Find("Btn03").GetComponent<Button>().enabled = false;
			SelectSlotPanel.transform.Find("Btn04").GetComponent<Button>().enabled = false;
			SelectSlotPanel.transform.Find("Btn05").GetComponent<Button>().enabled = false;
		});
		SelectSlotPanel.transform.Find("close").GetComponent<Button>().onClick.AddListener(() =>
		{
			SelectSlotPanel.transform.Find("AgreeSavebg").gameObject.SetActive(false);
			SelectSlotPanel.transform.Find("Save").GetComponent<Button>().enabled = true;
			SelectSlotPanel.transform.Find("Btn01").GetComponent<Button>().enabled = true;
			SelectSlotPanel.transform.Find("Btn02").GetComponent<Button>().enabled = true;
			SelectSlotPanel.transform.Find("Btn03").GetComponent<Button>().enabled = true;
			SelectSlotPanel.transform.Find("Btn04").GetComponent<Button>().enabled = true;
			SelectSlotPanel.transform.Find("Btn05").GetComponent<Button>().enabled = true;
		});
		// Confirmation starts a two-step upload: the screenshot texture first, then
		// UploadTextureCallback sends the aircraft data once the texture upload calls back. If
		// Screenshot.png is missing, ReadAllBytes throws and nothing is uploaded.
		SelectSlotPanel.transform.Find("AgreeSavebg").transform.Find("AgreeSave").GetComponent<Button>().onClick.AddListener(() =>
		{
			byte[] filedata = File.ReadAllBytes(Path.Combine(Application.streamingAssetsPath, "Screenshot.png"));
			// LoadImage resizes the texture to the PNG's own size, so 480x270 is only the starting
			// size.
			Texture2D texture2D = new Texture2D(480, 270);
			texture2D.LoadImage(filedata);
			texture2D.Apply();
			PersistentSingleton<FunctionCenter>.Instance.uploadTexture.Invoke(texture2D, 4, UploadTextureCallback);
			StaticHolder.isEditorToFly = false;
		});
		// Each slot button records its number in selectSlotIndex and colours itself blue and the
		// other four white, so exactly one slot looks selected.
		SelectSlotPanel.transform.Find("Btn01").GetComponent<Button>().onClick.AddListener(() =>
		{
			selectSlotIndex = 1;
			SelectSlotPanel.transform.Find("Btn01").GetComponent<Image>().color = Color.blue;
			SelectSlotPanel.transform.Find("Btn02").GetComponent<Image>().color = Color.white;
			SelectSlotPanel.transform.Find("Btn03").GetComponent<Image>().color = Color.white;
			SelectSlotPanel.transform.Find("Btn04").GetComponent<Image>().color = Color.white;
			SelectSlotPanel.transform.Find("Btn05").GetComponent<Image>().color = Color.white;
		});
		SelectSlotPanel.transform.Find("Btn02").GetComponent<Button>().onClick.AddListener(() =>
		{
			selectSlotIndex = 2;
			SelectSlotPanel.transform.Find("Btn01").GetComponent<Image>().color = Color.white;
			SelectSlotPanel.transform.Find("Btn02").GetComponent<Image>().color = Color.blue;
			SelectSlotPanel.transform.Find("Btn03").GetComponent<Image>().color = Color.white;
			SelectSlotPanel.transform.Find("Btn04").GetComponent<Image>().color = Color.white;
			SelectSlotPanel.transform.Find("Btn05").GetComponent<Image>().color = Color.white;
		});
		SelectSlotPanel.transform.Find("Btn03").GetComponent<Button>().onClick.AddListener(() =>
		{
			selectSlotIndex = 3;
			SelectSlotPanel.transform.Find("Btn01").GetComponent<Image>().color = Color.white;
			SelectSlotPanel.transform.Find("Btn02").GetComponent<Image>().color = Color.white;
			SelectSlotPanel.transform.Find("Btn03").GetComponent<Image>().color = Color.blue;
			SelectSlotPanel.transform.Find("Btn04").GetComponent<Image>().color = Color.white;
			SelectSlotPanel.transform.Find("Btn05").GetComponent<Image>().color = Color.white;
		});
		SelectSlotPanel.transform.Find("Btn04").GetComponent<Button>().onClick.AddListener(() =>
		{
			selectSlotIndex = 4;
			SelectSlotPanel.transform.Find("Btn01").GetComponent<Image>().color = Color.white;
			SelectSlotPanel.transform.Find("Btn02").GetComponent<Image>().color = Color.white;
			SelectSlotPanel.transform.Find("Btn03").GetComponent<Image>().color = Color.white;
			SelectSlotPanel.transform.Find("Btn04").GetComponent<Image>().color = Color.blue;
			SelectSlotPanel.transform.Find("Btn05").GetComponent<Image>().color = Color.white;
		});
		SelectSlotPanel.transform.Find("Btn05").GetComponent<Button>().onClick.AddListener(() =>
		{
			selectSlotIndex = 5;
			SelectSlotPanel.transform.Find("Btn01").GetComponent<Image>().color = Color.white;
			SelectSlotPanel.transform.Find("Btn02").GetComponent<Image>().color = Color.white;
			SelectSlotPanel.transform.Find("Btn03").GetComponent<Image>().color = Color.white;
			SelectSlotPanel.transform.Find("Btn04").GetComponent<Image>().color = Color.white;
			SelectSlotPanel.transform.Find("Btn05").GetComponent<Image>().color = Color.blue;
		});
		// Runs after ShowScore, since it copies or compares the planeUploadData values that
		// ShowScore set.
		SwitchByFlyCount();
		Back.onClick.AddListener(() =>
		{
			_loadSceneManage.loadingScene(SceneEnum.MainPage);
		});
	}
	/// <summary>
	/// 保存飞机到机库
	/// </summary>
	void SavePlaneToHanger()
	{
		PlaneNamePanelBG.gameObject.SetActive(true);
	}
	/// <summary>
	/// Shows the slot panel's parent and lets FunctionCenter fill it with thumbnails of the saved
	/// aircraft.
	/// </summary>
	void showHanegerPlanes()
	{
		SelectSlotPanel.transform.parent.gameObject.SetActive(true);
		PersistentSingleton<FunctionCenter>.Instance.initThumbnailItem.Invoke(SelectSlotPanel);
	}
	/// <summary>
	/// Called once the texture upload finishes. It passes on the name typed in the panel and the
	/// chosen slot.
	/// </summary>
	void UploadTextureCallback()
	{
		UploadPlaneMessage(InputField_Name.text, selectSlotIndex);
	}
	/// <summary>
	/// Builds the hangar record from currentAircraft.json in streaming assets, the static UUID and
	/// the thumbnail path. The name is used as both chartletName and name. It is posted only for
	/// the two EEditor project types, and each returns to MainPage when the post completes. For any
	/// other project nothing is sent.
	/// </summary>
	void UploadPlaneMessage(string _chartletName, int _slot)
	{
		string planeString = File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "currentAircraft.json"));
		PlaneInfoData planeInfo = new PlaneInfoData();
		planeInfo.uuid = StaticHolder.UUID;
		planeInfo.planeInfo = planeString;
		planeInfo.chartlet = StaticHolder.thumbnailPath;
		planeInfo.chartletName = _chartletName;
		planeInfo.name = _chartletName;
		planeInfo.slot = _slot;
		if(StaticHolder.projectEnum==ProjectEnum.EEditorPorfessional)
			PersistentSingleton<FunctionCenter>.Instance.postPlaneData(Adress.EEditorProfessional_upload_planeInfo, JsonUtility.ToJson(planeInfo), 0, ()=>
			{
				_loadSceneManage.loadingScene(SceneEnum.MainPage);
			});
		else if(StaticHolder.projectEnum == ProjectEnum.EEditorPersonal)
			PersistentSingleton<FunctionCenter>.Instance.postPlaneData(Adress.EditorPersonal_upload_planeInfo, JsonUtility.ToJson(planeInfo), 0, () =>
			{
				_loadSceneManage.loadingScene(SceneEnum.MainPage);
			});
	}

	/// <summary>
	/// 返回编辑器按钮点击事件
	/// </summary>
	void OnClickBackToEditor()
	{
		//表示从编辑器进来的
		if (StaticHolder.isEditorToFly)
		{
			// 设置StaticHolder.isBackToEditor为true
			StaticHolder.isBackToEditor = true;
			// 清空StaticHolder.isEditorToFly
			StaticHolder.isEditorToFly = false;
		}
		// Returns to the scene recorded as the back target. An empty or null target leaves the
		// player on this screen.
		string sceneSource = PersistentSingleton<SceneRecorder>.Instance.GetSelect2DGOBackTarget();
        
		if (!string.IsNullOrEmpty(sceneSource))
		{
			// A MainPage target is redirected to SelectMenu2D. An EditPlane target also sets
			// isBackToEditor, whichever way the player entered.
			if (sceneSource == SceneEnum.MainPage)
			{
				sceneSource = SceneEnum.SelectMenu2D;
			}
			if(sceneSource == SceneEnum.EditPlane)
				StaticHolder.isBackToEditor = true;
			_loadSceneManage.loadingScene(sceneSource);
		}
	}

	/// <summary>
	/// 返回主界面按钮点击事件（保留原有功能）
	/// </summary>
	void OnClickBackToMainPage()
	{
		_loadSceneManage.loadingScene(SceneEnum.MainPage);
	}

	void Update()
	{
	}
	/// <summary>
	/// Detaches the two handlers that Start added by method reference.
	/// </summary>
	private void OnDestroy()
	{
		BackToEditor.onClick.RemoveListener(OnClickBackToEditor);
		SavePlane.onClick.RemoveListener(SavePlaneToHanger);
	}

	/// <summary>
	/// A name of "Restart" reloads the stunt scene and "Signout" goes to the start menu. Any other
	/// name does nothing.
	/// </summary>
	public void GetWay()
	{
		if (hit.transform.name == "Restart")
		{
			OnClickRestart();
		}
		else if (hit.transform.name == "Signout")
		{
			OnClickQuit();
		}
	}

	/// <summary>
	/// Fills one row per child of indexObj. Rows past the end of PerPointList are blanked, so the
	/// list may be shorter than the table. Negative point values are clamped to 0 inside the shared
	/// list itself.
	/// </summary>
	public void ShowScore()
	{
		for (int i = 0; i < indexObj.transform.childCount; i++)
		{
			// The full-marks value depends on the mode: 10 in mode 0, 6.25 in mode 1 and 5
			// otherwise. Full marks show green, 0 shows red and anything between shows yellow.
			if (Information.mode == 0)
			{
				if (i < StuntRace.PerPointList.Count)
				{
					if (StuntRace.PerPointList[i] < 0)
					{
						StuntRace.PerPointList[i] = 0;
					}

					indexObj.transform.GetChild(i).GetComponent<Text>().text = (i + 1).ToString();
					if (StuntRace.PerPointList[i] == 10)
					{
						pointObj.transform.GetChild(i).GetComponent<Text>().color = Color.green;
					}
					else if (StuntRace.PerPointList[i] == 0)
					{
						pointObj.transform.GetChild(i).GetComponent<Text>().color = Color.red;
					}
					else
					{
						pointObj.transform.GetChild(i).GetComponent<Text>().color = Color.yellow;
					}

					pointObj.transform.GetChild(i).GetComponent<Text>().text = StuntRace.PerPointList[i].ToString();
				}
				else
				{
					indexObj.transform.GetChild(i).GetComponent<Text>().text = "";
					pointObj.transform.GetChild(i).GetComponent<Text>().text = "";
				}
			}
			else if (Information.mode == 1)
			{
				if (i < StuntRace.PerPointList.Count)
				{
					if (StuntRace.PerPointList[i] < 0)
					{
						StuntRace.PerPointList[i] = 0;
					}

					indexObj.transform.GetChild(i).GetComponent<Text>().text = (i + 1).ToString();
					if (StuntRace.PerPointList[i] == 6.25f)
					{
						pointObj.transform.GetChild(i).GetComponent<Text>().color = Color.green;
					}
					else if (StuntRace.PerPointList[i] == 0)
					{
						pointObj.transform.GetChild(i).GetComponent<Text>().color = Color.red;
					}
					else
					{
						pointObj.transform.GetChild(i).GetComponent<Text>().color = Color.yellow;
					}

					pointObj.transform.GetChild(i).GetComponent<Text>().text = StuntRace.PerPointList[i].ToString();
				}
				else
				{
					indexObj.transform.GetChild(i).GetComponent<Text>().text = "";
					pointObj.transform.GetChild(i).GetComponent<Text>().text = "";
				}
			}
			else
			{
				if (i < StuntRace.PerPointList.Count)
				{
					if (StuntRace.PerPointList[i] < 0)
					{
						StuntRace.PerPointList[i] = 0;
					}

					indexObj.transform.GetChild(i).GetComponent<Text>().text = (i + 1).ToString();
					if (StuntRace.PerPointList[i] == 5)
					{
						pointObj.transform.GetChild(i).GetComponent<Text>().color = Color.green;
					}
					else if (StuntRace.PerPointList[i] == 0)
					{
						pointObj.transform.GetChild(i).GetComponent<Text>().color = Color.red;
					}
					else
					{
						pointObj.transform.GetChild(i).GetComponent<Text>().color = Color.yellow;
					}

					pointObj.transform.GetChild(i).GetComponent<Text>().text = StuntRace.PerPointList[i].ToString();
				}
				else
				{
					indexObj.transform.GetChild(i).GetComponent<Text>().text = "";
					pointObj.transform.GetChild(i).GetComponent<Text>().text = "";
				}
			}
		}

		// The fail time is 200 seconds if the run failed, else 0. It is only displayed and is not
		// added to the total below.
		StuntRace._failTime = StuntRace.isFail == true ? 200 : 0;
		// The minutes wrap at 60. A flight time of 75.3 gives 1 minute and 15.3 seconds, shown as
		// "01:15.30".
		_flightTimeText.text = Mathf.FloorToInt(StuntRace.FlightTime / 60 % 60).ToString("00") + ":" +
							   (StuntRace.FlightTime % 60).ToString("00.00");
		_punishTimeText.text = Mathf.FloorToInt(StuntRace._punishTime / 60 % 60).ToString("00") + ":" +
							   (StuntRace._punishTime % 60).ToString("00.00");
		_failTimeText.text =
			Mathf.FloorToInt(StuntRace._failTime / 60 % 60).ToString("00") + ":" + (StuntRace._failTime % 60).ToString("00.00");
		// The total time is flight plus penalty. For example, 75.3 + 10 = 85.3 is shown as
		// "01:25.30".
		_scoreText.text = Mathf.FloorToInt((StuntRace.FlightTime + StuntRace._punishTime) / 60 % 60).ToString("00") + ":" +
						  ((StuntRace.FlightTime + StuntRace._punishTime) % 60).ToString("00.00");

		titleText.text = "得分:" + StuntRace.totalScore.ToString("0.00");

		if (string.IsNullOrEmpty(StaticHolder.realName))
		{
			accountText.text = StaticHolder.userName;
		}
		else
		{
			accountText.text = StaticHolder.realName;
		}

		// pilotTotalTime gets the formatted mm:ss text, while the upload objects below get the raw
		// number of seconds with two decimals.
		currentGrade.pilotTotalTime = _scoreText.text;
		currentGrade.pilotTotalScore = StuntRace.totalScore.ToString("0.00");
		
		// Only the object for the current display mode is filled. The other keeps its default
		// values.
		if (UIManage.isVR)
		{
			planeUploadDataVR.id=NetCeShi.contestId;
			planeUploadDataVR.drivingScoreVr = StuntRace.totalScore.ToString("0.00");
			planeUploadDataVR.drivingTimeVr = (StuntRace.FlightTime + StuntRace._punishTime).ToString("0.00");
		}
		else
		{
			planeUploadData.id=NetCeShi.contestId;
			planeUploadData.drivingScore = StuntRace.totalScore.ToString("0.00");
			planeUploadData.drivingTime = (StuntRace.FlightTime + StuntRace._punishTime).ToString("0.00");
		}
	}

	/// <summary>
	/// Does nothing unless FlyTwiceThisTime is set. Run 1 stores its results for later. Run 2 shows
	/// both runs and keeps the better one in planeUploadData or planeUploadDataVR.
	/// </summary>
	void SwitchByFlyCount()
	{
		if (StaticHolder.CurrentDriveIndex == 1 && StaticHolder.FlyTwiceThisTime)
		{
			submitGradeButton.transform.Find("Text").GetComponent<Text>().text = "再飞一次";
			// Stores a reference to this screen's upload object, so the second run's screen can
			// read it back from StaticHolder.
			if (UIManage.isVR)	
				StaticHolder.planeUploadDataVR_1 = planeUploadDataVR;
			else
				StaticHolder.planeUploadData_1 = planeUploadData;
			// Stores the per-point scores as "0.00" strings, for no more rows than indexObj has
			// children.
			StaticHolder.firstFlyScoreList.Clear();
			for (int i = 0; i < indexObj.transform.childCount; i++)
			{
				if (i < StuntRace.PerPointList.Count)
				{
					StaticHolder.firstFlyScoreList.Add(StuntRace.PerPointList[i].ToString("0.00"));
				}
			}
			StaticHolder.StuntFlyTime = StuntRace.FlightTime;
			StaticHolder.StuntPunishTime = StuntRace._punishTime;
		}
		else if (StaticHolder.CurrentDriveIndex == 2&& StaticHolder.FlyTwiceThisTime)
		{
			submitGradeButton.transform.Find("Text").GetComponent<Text>().text = "提交完成";

			// Stays true when the current run is kept, and false when the stored earlier run wins.
			bool isFirstBetter = true;
			if (UIManage.isVR)
			{
				// Here firstScore and firstTime hold the current run, while secondScore and
				// secondTime hold the stored earlier run. The screen shows the earlier run in the
				// First box and the current run in the Second box.
				float firstScore,secondScore,firstTime,secondTime;
				firstScore = (float)Convert.ToDouble(planeUploadDataVR.drivingScoreVr);
				secondScore = (float)Convert.ToDouble(StaticHolder.planeUploadDataVR_1.drivingScoreVr);
				firstTime = (float)Convert.ToDouble(planeUploadDataVR.drivingTimeVr);
				secondTime = (float)Convert.ToDouble(StaticHolder.planeUploadDataVR_1.drivingTimeVr);

				ScoreFirst.text = secondScore.ToString("0.00");
				TotalTimeFirst.text = FormatTime(secondTime);
				FlyTimeFirst.text = FormatTime(StaticHolder.StuntFlyTime);
				PunishTimeFirst.text = FormatTime(StaticHolder.StuntPunishTime);

				ScoreSecond.text = firstScore.ToString("0.00");
				TotalTimeSecond.text = FormatTime(firstTime);
				FlyTimeSecond.text = FormatTime(StuntRace.FlightTime);
				PunishTimeSecond.text = FormatTime(StuntRace._punishTime);
				// The higher score wins, and a tie goes to the shorter time. For example, current
				// 85.00 in 90.20 s against earlier 85.00 in 88.00 s keeps the earlier run.
				if (firstScore<secondScore||(firstScore==secondScore&&firstTime>secondTime))
				{
					planeUploadDataVR = StaticHolder.planeUploadDataVR_1;
					isFirstBetter = false;
				}
			}
			else
			{
				float firstScore,secondScore,firstTime,secondTime;
				firstScore = (float)Convert.ToDouble(planeUploadData.drivingScore);
				secondScore = (float)Convert.ToDouble(StaticHolder.planeUploadData_1.drivingScore);
				firstTime = (float)Convert.ToDouble(planeUploadData.drivingTime);
				secondTime = (float)Convert.ToDouble(StaticHolder.planeUploadData_1.drivingTime);

				ScoreFirst.text = secondScore.ToString("0.00");
				TotalTimeFirst.text = FormatTime(secondTime);
				FlyTimeFirst.text = FormatTime(StaticHolder.StuntFlyTime);
				PunishTimeFirst.text = FormatTime(StaticHolder.StuntPunishTime);

				ScoreSecond.text = firstScore.ToString("0.00");
				TotalTimeSecond.text = FormatTime(firstTime);
				FlyTimeSecond.text = FormatTime(StuntRace.FlightTime);
				PunishTimeSecond.text = FormatTime(StuntRace._punishTime);
				if (firstScore<secondScore||(firstScore==secondScore&&firstTime>secondTime))
				{
					planeUploadData = StaticHolder.planeUploadData_1;
					isFirstBetter = false;
				}
			}
			

			// Each index of this run is read from firstFlyScoreList too, so that list must have at
			// least as many entries as PerPointList.
			for (int i = 0; i < StuntRace.PerPointList.Count; i++)
			{
				GameObject itemFirst = Instantiate(ItemPrefab, FirstTableBody);
				itemFirst.transform.Find("value").GetComponent<Text>().text = StaticHolder.firstFlyScoreList[i];
				itemFirst.transform.Find("key").GetComponent<Text>().text = (i + 1).ToString();

				GameObject itemSecond = Instantiate(ItemPrefab, SecondTableBody);
				itemSecond.transform.Find("value").GetComponent<Text>().text = StuntRace.PerPointList[i].ToString("0.00");
				itemSecond.transform.Find("key").GetComponent<Text>().text = (i + 1).ToString();
			}
			SetStyle(isFirstBetter);
		}
	}

	/// <summary>
	/// When true, the Second box (the current run) gets the best logo, the red sprite and the warm
	/// text colour, and the First box is greyed. When false, the styles are swapped.
	/// </summary>
	private void SetStyle(bool secondIsBetter)
	{
		if (secondIsBetter)
		{
			FirstBestLogo.SetActive(false);
			SecondBestLogo.SetActive(true);
			SecondPoint.GetComponent<Image>().sprite=PointRed;
			SecondPoint.Find("Text").GetComponent<Text>().color = new Color32(255, 216, 151, 255);
			SecondPoint.Find("value").GetComponent<Text>().color = new Color32(255, 216, 151, 255);

			FirstPoint.GetComponent<Image>().sprite=PointGrey;
			FirstPoint.Find("Text").GetComponent<Text>().color = new Color32(169, 162, 151, 255);
			FirstPoint.Find("value").GetComponent<Text>().color =new Color32(169, 162, 151, 255);
		}
		else
		{
			FirstBestLogo.SetActive(true);
			SecondBestLogo.SetActive(false);
			SecondPoint.GetComponent<Image>().sprite=PointGrey;
			SecondPoint.Find("Text").GetComponent<Text>().color = new Color32(169, 162, 151, 255);
			SecondPoint.Find("value").GetComponent<Text>().color = new Color32(169, 162, 151, 255);

			FirstPoint.GetComponent<Image>().sprite=PointRed;
			FirstPoint.Find("Text").GetComponent<Text>().color = new Color32(255, 216, 151, 255);
			FirstPoint.Find("value").GetComponent<Text>().color =new Color32(255, 216, 151, 255);
		}
	}

	/// <summary>
	/// Uses the same mm:ss.ff format as ShowScore. For example, 125.5 gives "02:05.50", and 3600
	/// wraps to "00:00.00".
	/// </summary>
	string FormatTime(float time)
	{
		return Mathf.FloorToInt(time / 60 % 60).ToString("00") + ":" + (time % 60).ToString("00.00");
	}
	/// <summary>
	/// Reads aircraftGrade.json from streaming assets. A missing file, malformed JSON or a JSON
	/// null each leave a fresh AircraftGrade, so currentGrade is never null afterwards.
	/// </summary>
	private void LoadGradeData()
	{
		// 从配置文件加载成绩数据
		string gradePath = Application.dataPath + "/PATH/AircraftContest/AircraftContest_Data/StreamingAssets/aircraftGrade.json";
		gradePath = Application.streamingAssetsPath + "/aircraftGrade.json";

		if (File.Exists(gradePath))
		{
			try
			{
				string json = File.ReadAllText(gradePath);
				currentGrade = Newtonsoft.Json.JsonConvert.DeserializeObject<AircraftGrade>(json);
				if (currentGrade == null)
				{
					currentGrade = new AircraftGrade();
				}
			}
			catch (Exception)
			{
				currentGrade = new AircraftGrade();
			}
		}
		else
		{
			currentGrade = new AircraftGrade();
		}
	}
	/// <summary>
	/// Reads currentPracticeSetting.json as a loose dictionary and copies task and track into
	/// currentGrade and the upload object for the active display mode.
	/// </summary>
	private void FillGradeData()
	{
		// 尝试从配置文件中获取当前的设置
		string configPath =
			Application.dataPath + "/PATH/AircraftContest/AircraftContest_Data/StreamingAssets/currentPracticeSetting.json";
		configPath = Application.streamingAssetsPath + "/currentPracticeSetting.json";

		if (File.Exists(configPath))
		{
			string configData = File.ReadAllText(configPath);
			Dictionary<string, object> settings = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(configData);

			// The && binds first: this branch covers run 1 of any session, and run 2 when flying
			// twice. Both use the plain keys.
			if (StaticHolder.CurrentDriveIndex == 1 || (StaticHolder.CurrentDriveIndex == 2)&& StaticHolder.FlyTwiceThisTime)
			{
				if (settings.ContainsKey("task"))
				{
					currentGrade.task = settings["task"].ToString();
					if (UIManage.isVR)
					{
						planeUploadDataVR.taskVR = settings["task"].ToString();
					}
					else
					{
						planeUploadData.task = settings["task"].ToString();
					}
				}

				if (settings.ContainsKey("trackName"))
				{
					currentGrade.trackName = settings["trackName"].ToString();
					if (UIManage.isVR)
					{
						planeUploadDataVR.trackNameVR = settings["trackName"].ToString();
					}
					else
					{
						planeUploadData.trackName = settings["trackName"].ToString();
					}
				}
				print("planeUploadData.trackName:"+planeUploadData.trackName+"---planeUploadData.task:"+planeUploadData.task);
			}
			else if (StaticHolder.CurrentDriveIndex == 2 && !StaticHolder.FlyTwiceThisTime)
			{
				if (settings.ContainsKey("flyMode2"))
				{
					currentGrade.flyMode = settings["flyMode2"].ToString();
				}

				if (settings.ContainsKey("task2"))
				{
					currentGrade.task = settings["task2"].ToString();
					if (UIManage.isVR)
					{
						planeUploadDataVR.taskVR = settings["task2"].ToString();
					}
					else
					{
						planeUploadData.task = settings["task2"].ToString();
					}
				}

				if (settings.ContainsKey("trackName2"))
				{
					currentGrade.trackName = settings["trackName2"].ToString();
					if (UIManage.isVR)
					{
						planeUploadDataVR.trackNameVR = settings["trackName2"].ToString();
					}
					else
					{
						planeUploadData.trackName = settings["trackName2"].ToString();
					}
				}
				print("planeUploadData.trackName:"+planeUploadData.trackName+"---planeUploadData.task:"+planeUploadData.task);
			}
			
		}

		// Non-VR results are published even when the settings file is missing. Nothing is
		// published if no EventManager instance exists.
		if (!UIManage.isVR) EventManager.Instance?.GetBroker<UploadResultEvent>().Publish(new UploadResultEvent(planeUploadData));
		Debug.Log($"生成成绩数据: task={currentGrade.task}, trackName={currentGrade.trackName}, pilotTotalTime={currentGrade.pilotTotalTime}, pilotTotalScore={currentGrade.pilotTotalScore}");
	}

	/// <summary>
	/// The button is disabled to block repeat submissions. Only a failed request in Get enables it
	/// again.
	/// </summary>
	public void OnClickSubmitGrade()
	{
		submitGradeButton.interactable = false;
		if (StaticHolder.projectEnum == ProjectEnum.DlcProfessional||StaticHolder.projectEnum==ProjectEnum.DlcPersonal)
		{
			currentGrade.dlcCode = StaticHolder.dlcCode;
		}
		else
		{
			currentGrade.dlcCode = "";
		}
        
		currentGrade.groupName = StaticHolder.CurrentGroupName;
		// Run 1 of a two-flight session uploads nothing. It moves CurrentDriveIndex to 2 and goes
		// back to the start menu for the repeat flight.
		if (StaticHolder.CurrentDriveIndex == 1)
		{
			currentGrade.trackFlyTwice = 0;
			if(StaticHolder.FlyTwiceThisTime)
			{
				StaticHolder.CurrentDriveIndex = 2;
				_loadSceneManage.loadingScene(SceneEnum.StartMenu2D);
			}
			else
				StartCoroutine(Get(Adress.AddGradelist, JsonUtility.ToJson(currentGrade), 0)); //上传成绩
		}
		else//第二次飞行
		{
			// The kept run's time and score replace the totals from ShowScore. These are raw
			// seconds, and SwitchByFlyCount may have swapped in the earlier run.
			if (StaticHolder.FlyTwiceThisTime)//两次都要飞，第一次飞行后不提交，直接到成绩单页面，选择飞机，判断两次飞行成绩好坏
			{
				currentGrade.trackFlyTwice = 1;
				currentGrade.pilotTotalTime = UIManage.isVR ? planeUploadDataVR.drivingTimeVr : planeUploadData.drivingTime;
				currentGrade.pilotTotalScore = UIManage.isVR ? planeUploadDataVR.drivingScoreVr : planeUploadData.drivingScore;
				StartCoroutine(Get(Adress.AddGradelist, JsonUtility.ToJson(currentGrade), 0)); //上传成绩
			}
			else
			{
				// A separate second drive is sent as a SecondGrade tied by StaticHolder.id, which
				// DataChange set from the first upload's response.
				SecondGrade secondGrade = new SecondGrade();
				secondGrade.flyMode2 = currentGrade.flyMode;
				secondGrade.task2 = currentGrade.task;
				secondGrade.trackName2 = currentGrade.trackName;
				secondGrade.pilotTotalTime2 = currentGrade.pilotTotalTime;
				secondGrade.pilotTotalScore2 = currentGrade.pilotTotalScore;
				secondGrade.groupName = StaticHolder.CurrentGroupName;
				secondGrade.id = StaticHolder.id;
				StartCoroutine(Get(Adress.AddSecondGrade, JsonUtility.ToJson(secondGrade), 0));
			}
		}
	}

	/// <summary>
	/// Post(string, string) would form-encode the body, so the upload handler is replaced to send
	/// the JSON as raw UTF-8 with a JSON content type. Login and payment addresses get no
	/// Authorization header. This overload sends the token without a prefix and uses the
	/// professional user type.
	/// </summary>
	public IEnumerator Get(string adress, string form, int numbers)
	{
		var www = UnityWebRequest.Post(adress, form);
		if (adress !=Address.EditorProfessional_login && adress !=Address.EditorPersonal_login && adress !=Address.codePay)
		{
			www.SetRequestHeader("Authorization", NetCeShi.token);
		}
		DownloadHandler handle = new DownloadHandlerBuffer();
		www.downloadHandler = handle;
		www.SetRequestHeader("userType", "client_professional");
		www.SetRequestHeader("content-type", "application/json;charset=UTF-8");
		// convert form string to bytes
		byte[] formData = System.Text.Encoding.UTF8.GetBytes(form);
		www.uploadHandler = new UploadHandlerRaw(formData);
		yield return www.SendWebRequest();
		// On failure, the submit button is enabled again so the player can retry. On success it
		// stays disabled while DataChange moves to the next step.
		if (www.isNetworkError || www.isHttpError)
		{
			// Show results as text
			print(www.error + adress);
			submitGradeButton.interactable = true;
		}
		else
		{
			print(www.downloadHandler.text);
			DataChange(adress, www.downloadHandler.text.ToString(), numbers);
		}
	}
	/// <summary>
	/// Same as the overload above, except that it sends "Bearer " before the token, uses the client
	/// user type and always passes 0 to DataChange.
	/// </summary>
	public IEnumerator Get(string adress, string form)
	{
		var www = UnityWebRequest.Post(adress, form);
		if (adress !=Address.EditorProfessional_login && adress !=Address.EditorPersonal_login && adress !=Address.codePay)
		{
			www.SetRequestHeader("Authorization", "Bearer "+NetCeShi.token);
		}
		DownloadHandler handle = new DownloadHandlerBuffer();
		www.downloadHandler = handle;
		www.SetRequestHeader("userType", "client");
		www.SetRequestHeader("content-type", "application/json;charset=UTF-8");
		// convert form string to bytes
		byte[] formData = System.Text.Encoding.UTF8.GetBytes(form);
		www.uploadHandler = new UploadHandlerRaw(formData);
		yield return www.SendWebRequest();
		if (www.isNetworkError || www.isHttpError)
		{
			// Show results as text
			print(www.error + adress);
			submitGradeButton.interactable = true;
		}
		else
		{
			print(www.downloadHandler.text);
			DataChange(adress, www.downloadHandler.text.ToString(), 0);
		}
	}

	/// <summary>
	/// Routes a successful response by the address it was sent to. Other addresses are ignored.
	/// </summary>
	public void DataChange(string adress, string s, int numbers)
	{
		if (adress == Adress.AddGradelist)
		{
			if (!StaticHolder.FlyTwiceThisTime)
			{
				// In a single-flight session with two drives in total, the first upload returns
				// the record id in "data". That id is kept for AddSecondGrade and the next drive
				// starts.
				if (StaticHolder.CurrentDriveIndex == 1 && StaticHolder.TotalDriveCount == 2)
				{
					StaticHolder.CurrentDriveIndex++;
					StaticHolder.id = Convert.ToInt32(LitJson.JsonMapper.ToObject(s)["data"].ToString());
					_loadSceneManage.loadingScene(SceneEnum.StartMenu2D);
				}
				else
				{
					_loadSceneManage.loadingScene("MainPage");
				}
			}
			else
			{
				// In a two-flight session, the comparison panel prepared by SwitchByFlyCount is
				// shown instead of leaving the scene.
				RecordPanel.gameObject.SetActive(true);
			}
			
		}
		
		else if(adress == Adress.AddSecondGrade)
		{
			_loadSceneManage.loadingScene("MainPage");
		}
	}
	/// <summary>
	/// Posts a WWWForm with the UIManage token. The response is printed unless the connection or
	/// the data processing failed, so HTTP error bodies are printed too.
	/// </summary>
	public IEnumerator Uploaddata(string IpAddress, WWWForm aaaa)
	{
		var uwr = UnityWebRequest.Post(IpAddress, aaaa);
		uwr.SetRequestHeader("Authorization", UIManage.token);
		uwr.SetRequestHeader("userType", "client_professional");
		yield return uwr.SendWebRequest();
		if (uwr.result != UnityWebRequest.Result.ConnectionError && uwr.result != UnityWebRequest.Result.DataProcessingError)
		{
			print((uwr.downloadHandler.text).ToString());
		}
	}
	/// <summary>
	/// 退出按钮点击事件
	/// </summary>
	public void OnClickQuit()
	{
		// Both display modes load StartMenu2D. The loading image's sprite is changed after the
		// load has been started.
		if (UIManage.isVR)
		{
			_loadSceneManage.loadingScene("StartMenu2D");
		}
		else
		{
			_loadSceneManage.loadingScene("StartMenu2D");
		}
		_loadSceneManage.loadingImage.transform.GetChild(0).GetComponent<Image>().sprite = _loadSceneManage.saidaos[0];
	}

	/// <summary>
	/// 重新开始按钮点击事件
	/// </summary>
	public void OnClickRestart()
	{
		// Maps the scene index to a stunt track: 3 to Stunt2, 4 to Stunt3, 5 to Stunt1, with a VR
		// or 2D variant for each. Index 6 loads KusaiLake2D in both modes, and any other index
		// does nothing.
		if (Information.sceneIndex == 3)
		{
			if (UIManage.isVR)
			{
				_loadSceneManage.loadingScene("Stunt2VR");
			}
			else
			{
				_loadSceneManage.loadingScene("Stunt22D");
			}
		}
		else if (Information.sceneIndex == 4)
		{
			if (UIManage.isVR)
			{
				_loadSceneManage.loadingScene("Stunt3VR");
			}
			else
			{
				_loadSceneManage.loadingScene("Stunt32D");
			}
		}
		else if (Information.sceneIndex == 5)
		{
			if (UIManage.isVR)
			{
				_loadSceneManage.loadingScene("Stunt1VR");
			}
			else
			{
				_loadSceneManage.loadingScene("Stunt12D");
			}
		}
		else if (Information.sceneIndex == 6)
		{
			if (UIManage.isVR)
			{
				_loadSceneManage.loadingScene("KusaiLake2D");
			}
			else
			{
				_loadSceneManage.loadingScene("KusaiLake2D");
			}
		}
	}
}
