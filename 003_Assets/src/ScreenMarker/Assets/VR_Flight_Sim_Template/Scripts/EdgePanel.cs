/*
 * Drives a cockpit instrument panel from the aircraft's transform and Rigidbody. Each FixedUpdate
 * it estimates G-load from the change in vertical velocity, then moves the heading, altitude,
 * airspeed, pitch, roll and sideslip indicators. Most readings are eased toward their target with
 * Mathf.Lerp at Time.deltaTime * 2, so the needles trail sudden changes instead of jumping. The
 * smoothed values live in fields and carry over from one physics step to the next.
 */
using UnityEngine;
using UnityEngine.UI;

public class EdgePanel : MonoBehaviour
{
	public Text Gforce_text;
	public AircraftControl _aircraftControl;
	public AirplaneController _airplaneController;

	#region 过载
	public GameObject aircraft;//飞机的gameobject  
	public float currentVelocity;
	/// <summary>
	/// Vertical velocity from the previous physics step, which GetAcceleration compares against to
	/// get the change per step.
	/// </summary>
	public float lastFrameVelocity;
	float AccelerationInputValue = 0.0f;
	#endregion


	#region 航向
	public float totalDir;//指示的总长度
	public Transform _dir;
	float DirectionInputValue;
	#endregion


	#region 高度提示
	public float totalheight;//表盘指针的总长度
	public float totalheight1;//小表盘指针的总长度
	public Text alt1Text;
	private float AltInputValue = 0.0f;//高度
	public float alt;//高度处理
	public int alt1;//高度转变
	public float alt2;//十位刻度小表盘指针
	public float alt4;//万位刻度小表盘指针
	public Transform shiwei;//十位刻度小表盘指针
	public Transform baiwei;//万位刻度小表盘指针
	#endregion


	#region 空速提示
	public float totalspeed;//空速指示的总长度
	public float totalblackspeed;//黑色表尺指示的总长度
	public Transform _speed;//空速指示
	public Transform _geweispeed;//黑色表尺指示
	float SpeedInputValue = 0.0f;//速度
	public Text shiweiSpeedText;//个位速度指针
	public float geiweispeedRate;//个位速度系数
	#endregion


	#region 姿态提示
	public GameObject pos;//中间地平线移动
	public GameObject pos1;//一道杠移动
	public GameObject ball;//侧面滑球移动
	public float maxLength;
	public float maxElevator;//俯仰一道杠
	public float maxAngle;//翻滚
	float eulerValue;
	float RudderValue = 0;
	#endregion

	// Start is called before the first frame update
	void Start()
	{

	}

	void FixedUpdate()
	{
		// The G value is shown unsigned with one decimal, so a negative load reads the same as a
		// positive one.
		Gforce_text.text = Mathf.Abs(GetAcceleration()).ToString("f1");

		// Heading maps linearly onto the strip: a yaw of 90 degrees puts it at 0.25 * totalDir,
		// and 0 or 360 sits at the ends.
		_dir.localPosition = new Vector3(GetDirection() / 360f * totalDir, _dir.localPosition.y, _dir.localPosition.z);
		GetAlt();
		// The speed tape spans 0 to 320, the same range GetSpeed clamps to, so its top is at
		// totalspeed.
		_speed.localPosition = new Vector3(_speed.localPosition.x, GetSpeed() / 320f * totalspeed, _speed.localPosition.z);

		SetHorizontPos();
		SetVeticalPos();
		SetRudder();
	}

	void SetRudder()
	{
		float yaw = _airplaneController.yaw;
		RudderValue = Mathf.Lerp(RudderValue, yaw, Time.deltaTime * 2);
		// The ball moves with the raw controller yaw scaled by maxLength.
		ball.transform.localPosition = new Vector3(yaw * maxLength, ball.transform.localPosition.y, ball.transform.localPosition.z);
	}

	//俯仰
	void SetVeticalPos()
	{
		float x = aircraft.transform.eulerAngles.x;
		// eulerAngles reports 0 to 360, so angles above 180 are folded to negative values: 350
		// becomes -10 degrees of pitch.
		if (x > 180)
		{
			x -= 360;
		}
		if (Mathf.Abs(x) > 40)
		{
			if (x > 0)
			{
				x = 40;
			}
			else
			{
				x = -40;
			}
		}
		// Pitch is clamped to ±40 degrees and scaled, so -10 degrees places the bar at -0.25 *
		// maxElevator.
		pos1.transform.localPosition = new Vector3(pos1.transform.localPosition.x, x / 40 * maxElevator, pos1.transform.localPosition.z);
	}

	//翻滚
	void SetHorizontPos()
	{
		float z = aircraft.transform.eulerAngles.z;
		if (z > 180)
		{
			z -= 360;
		}
		// Roll is folded the same way as pitch and clamped to ±maxAngle before the horizon is
		// rotated.
		if (Mathf.Abs(z) > maxAngle)
		{
			if (z > 0)
			{
				z = maxAngle;
			}
			else
			{
				z = -maxAngle;
			}
		}
		eulerValue = Mathf.Lerp(z, eulerValue, Time.deltaTime * 2);
		pos.transform.localEulerAngles = new Vector3(pos.transform.localEulerAngles.x, pos.transform.localEulerAngles.y, eulerValue);
	}


	private void GetAlt()
	{
		// Converts world height in metres to feet, at 3.28 feet per metre.
		alt = aircraft.transform.position.y * 3.28f;
		AltInputValue = Mathf.Lerp(AltInputValue, alt, Time.deltaTime * 2);

		// alt1 is the smoothed altitude in hundreds of feet, rounded toward zero: 850 gives 8, and
		// -250 gives -2.
		if (AltInputValue > 0)
		{
			alt1 = Mathf.FloorToInt(AltInputValue / 100f);
		}
		else
		{
			alt1 = Mathf.CeilToInt(AltInputValue / 100f);
		}

		if (AltInputValue > 6000)
		{
			AltInputValue = 6000;
		}
		else if (AltInputValue < -3000)
		{
			AltInputValue = -3000;
		}
		// Below 1000 feet a leading zero is added, so 850 shows "08" and -250 shows "-02".
		if (Mathf.Abs(AltInputValue) < 1000)
		{
			if (AltInputValue < 0)
			{
				alt1Text.text = "-0" + Mathf.Abs(alt1);
			}
			else
			{
				alt1Text.text = "0" + Mathf.Abs(alt1);
			}
		}
		else
		{
			alt1Text.text = (Mathf.Abs(alt1)).ToString();
		}
		// alt2 is the fraction within the current hundred (1234 gives 0.34), and alt4 is the
		// altitude in hundreds (12.34).
		alt2 = (AltInputValue % 100) / 100;
		alt4 = AltInputValue / 100f;
		if (Mathf.Abs(alt4) < 1)
		{
			shiwei.localPosition = new Vector3(shiwei.localPosition.x, totalheight * alt2, shiwei.localPosition.z);
		}
		else if (Mathf.Abs(alt4) >= 1)
		{
			shiwei.localPosition = new Vector3(shiwei.localPosition.x, totalheight + totalheight * alt2, shiwei.localPosition.z);
		}
		else
		{
			shiwei.localPosition = new Vector3(shiwei.localPosition.x, -totalheight + totalheight * alt2, shiwei.localPosition.z);
		}
		// The large needle scales alt4 by 1/60, so the 6000-foot clamp gives totalheight1 * 1.
		baiwei.localPosition = new Vector3(baiwei.localPosition.x, totalheight1 * alt4 / 60f, baiwei.localPosition.z);
	}
	private float GetSpeed()
	{
		float zv = Mathf.Abs(aircraft.GetComponent<Rigidbody>().velocity.magnitude);
		if (zv < 0)
		{
			zv = 0;
		}
		if (zv > 320)
		{
			zv = 320;
		}
		SpeedInputValue = Mathf.Lerp(SpeedInputValue, zv, Time.deltaTime * 2);

		// The text shows tens of the smoothed speed, and the black scale shows the remainder:
		// 123.4 gives "12" and 0.34 * totalblackspeed.
		shiweiSpeedText.text = Mathf.FloorToInt(SpeedInputValue / 10).ToString();
		_geweispeed.localPosition = new Vector3(_geweispeed.localPosition.x, (SpeedInputValue % 10) / 10 * totalblackspeed, _geweispeed.localPosition.z);
		return SpeedInputValue;
	}

	private float GetDirection()
	{
		float y = aircraft.transform.eulerAngles.y;
		return y;
	}

	/// <summary>
	/// 飞机过载计算
	/// </summary>
	/// <returns></returns>
	private float GetAcceleration()
	{
		currentVelocity = aircraft.GetComponent<Rigidbody>().velocity.y;
		// Load factor is 1 g plus vertical acceleration in units of gravity: a rise of 0.196 over
		// 0.02 s with g 9.81 gives 2.
		float calculateAccState = 1 + ((currentVelocity - lastFrameVelocity) / (Time.deltaTime * Physics.gravity.magnitude));
		lastFrameVelocity = currentVelocity;
		AccelerationInputValue = Mathf.Lerp(AccelerationInputValue, calculateAccState, Time.deltaTime * 2);
		return AccelerationInputValue;//过载值
	}
}
