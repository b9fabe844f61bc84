/*
 * Builds or looks up a plane's colour regions: AssignTexture takes a prepared list from
 * PlaneDataManager by object name, while CountAllColorBlocks scans the child 机身's texture, groups
 * the coordinates of each fully opaque pixel by exact colour, and appends the list as JSON to a
 * text file in streaming assets named after the object. ReadData loads such a file line by line
 * into allData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LitJson;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class PlaneAttribute : MonoBehaviour
{
	public List<PixelsList> _pixelsLists;
	StreamWriter writer;
	StreamReader reader;
	List<string> allData; //文件内容存储


	void Awake()
	{
		_pixelsLists = new List<PixelsList>();

	}

	void Start()
	{

	}

	void Update()
	{

	}

	public void AssignTexture()
	{

		// Any other object name leaves _pixelsLists as it was.
		if (transform.name.Equals("CJ-6"))
		{
			_pixelsLists = PlaneDataManager.Instance._PixelsListsArray[0];
		}
		else if (transform.name.Equals("P51"))
		{
			_pixelsLists = PlaneDataManager.Instance._PixelsListsArray[1];
		}
		else if (transform.name.Equals("BF109"))
		{
			_pixelsLists = PlaneDataManager.Instance._PixelsListsArray[2];
		}
		else if (transform.name.Equals("Huixing"))
		{
			_pixelsLists = PlaneDataManager.Instance._PixelsListsArray[3];
		}
	}

	/// <summary>
	/// 统计机身涂色块儿的像素块儿分割信息
	/// </summary>
	public void CountAllColorBlocks()
	{
		MeshRenderer _mr = transform.Find("机身").GetComponent<MeshRenderer>();
		if (_mr == null) return;
		Texture2D text = _mr.material.mainTexture as Texture2D;

		//获取图片的分辨率
		int texSizeW = text.width;
		int texSizeH = text.height;
		Color32[] colorArray = text.GetPixels32();
		// Despite the names, w walks rows (y) and h walks columns (x), matching the row-major
		// layout of GetPixels32; with width 4, pixel x=1, y=2 sits at index 2*4+1 = 9.
		for (int w = 0; w < texSizeH; w++)
		{
			for (int h = 0; h < texSizeW; h++)
			{
				// Only fully opaque pixels are grouped, so any alpha below 255 is skipped.
				if (colorArray[w * texSizeW + h].a == 255)
				{
					// Pixels are added to whatever _pixelsLists already holds, so an assigned or
					// earlier list keeps growing.
					if (_pixelsLists.Count == 0)
					{

						Vector2Int onePixel = new Vector2Int();
						onePixel.x = h;
						onePixel.y = w;

						PixelsList _PixelsList = new PixelsList();
						_PixelsList._pixel32s = new List<Vector2Int>();
						_PixelsList._pixel32s.Add(onePixel);
						_PixelsList.pixelsColor = colorArray[w * texSizeW + h];

						_pixelsLists.Add(_PixelsList);
					}
					else
					{
						// flag counts the lists whose colour differs; when it reaches the list
						// count, no list matched and a new colour group is started.
						int flag = 0;
						for (int i = 0; i < _pixelsLists.Count; i++)
						{
							if (_pixelsLists[i].pixelsColor.Equals(colorArray[w * texSizeW + h]))
							{
								Vector2Int onePixel = new Vector2Int();
								onePixel.x = h;
								onePixel.y = w;

								_pixelsLists[i]._pixel32s.Add(onePixel);
							}
							else
							{
								flag++;
							}
						}

						if (flag == _pixelsLists.Count)
						{
							Vector2Int onePixel = new Vector2Int();
							onePixel.x = h;
							onePixel.y = w;

							PixelsList _PixelsList = new PixelsList();
							_PixelsList._pixel32s = new List<Vector2Int>();
							_PixelsList._pixel32s.Add(onePixel);
							_PixelsList.pixelsColor = colorArray[w * texSizeW + h];

							_pixelsLists.Add(_PixelsList);
						}
					}
				}
			}
		}

		string _json = Newtonsoft.Json.JsonConvert.SerializeObject(_pixelsLists, new UnityTypeConverter());
		WriteData(_json, transform.name);
	}

	void WriteData(string message, string filename)
	{
		FileInfo temp = new FileInfo(Application.streamingAssetsPath + "/" + filename + ".txt");
		// An existing file is appended to, so each call adds one more JSON line.
		if (!temp.Exists)
		{
			writer = temp.CreateText();
		}
		else
		{
			writer = temp.AppendText();
		}

		writer.WriteLine(message);
		writer.Flush();
		writer.Dispose();
		writer.Close();
	}

	void ReadData(string filename)
	{
		allData = new List<string>();
		reader = new StreamReader(Application.streamingAssetsPath + "/" + filename + ".txt");
		string newLine;
		while ((newLine = reader.ReadLine()) != null)
		{
			allData.Add(newLine);
		}

		if (allData == null)
		{
			Debug.Log("没有数据");
		}

		reader.Dispose();
		reader.Close();
	}
}
