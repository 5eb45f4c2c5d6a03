/*
 * Draws rolling series of floats as LineRenderer lines across the screen width, one bounded queue
 * and child renderer per chart name. AddPoint pushes a value and by default redraws. UpdateChart
 * sets the static globalLimit and yScale and resets counter, then FloatToVector3 reads them while
 * mapping each queued value to a point, so these steps must stay in that order.
 */
using System.Collections.Generic;
using UnityEngine;

public class Chart : MonoBehaviour 
{
	#region Statics

	public static Chart instance;

	#endregion
	
	/// <summary>
	/// This is a struct, but the queue and renderer are references, so a copy taken from the
	/// dictionary still changes the stored queue.
	/// </summary>
	public struct ChartData
	{
		public Queue<float> queue;
		public LineRenderer lineRenderer;
		public int size;
		public float yScale;
	}
	
	public Dictionary<string, ChartData> charts = new Dictionary<string, ChartData>();
	public float zValue = 10.0f;
	
	int counter = 0;
	float aspectRatio = 0.0f;
	float chartMaxX = 0.0f;

	[Range(0.0f, 1.0f)]
	float lastYScale = 0.0f;
	
	public GameObject lineRendererPrefab;
	
	bool initialized = false;
	
	static float globalLimit = 0.0f;
	static float yScale = 0.0f;
	
	public void AddChart(string chartName, Color color, int limit, float yScale)
	{
		LineRenderer lr = Instantiate(lineRendererPrefab).GetComponent<LineRenderer>();

		lr.transform.parent = transform;
		lr.transform.localPosition = Vector3.zero;
		
		lr.SetColors(color, color);
		
		aspectRatio = (float) Screen.width / (float) Screen.height;
		chartMaxX = 2 * aspectRatio;
		
		ChartData chartData = new ChartData();
		chartData.lineRenderer = lr;
		chartData.queue = new Queue<float>(limit);
		chartData.size = limit;
		chartData.yScale = yScale;

		// Dictionary.Add throws if a chart with this name already exists.
		charts.Add(chartName, chartData);
		
		initialized = true;
	}
	
	public void RemoveChart(string chartNam)
	{
		if (charts.TryGetValue(chartNam, out ChartData removed) && removed.lineRenderer != null)
		{
			Destroy(removed.lineRenderer.gameObject);
		}
		charts.Remove(chartNam);
	}

	public void AddPoint(string chartName, float value, bool update = true)
	{
		if (!initialized) return;
		if (!charts.TryGetValue(chartName, out ChartData data)) return;

		if (data.queue.Count >= data.size)
		{
			data.queue.Dequeue();
		}
		data.queue.Enqueue(value);
		
		if (update)
		{
			UpdateChart(chartName);
		}
	}
	
	void Awake()
	{
		instance = this;
	}
	
	void Update()
	{
		
	}
	
	void UpdateChart(string chartName)
	{
		// Starts at -1 because FloatToVector3 increments before use, so the first queued value
		// gets index 0.
		counter = -1;
		
		if (!charts.TryGetValue(chartName, out ChartData data)) return;
			
		data.lineRenderer.SetVertexCount(data.size);
		
		globalLimit = (float) data.size;
		yScale = data.yScale;

		data.lineRenderer.SetPositions(System.Array.ConvertAll(data.queue.ToArray(), FloatToVector3));
		
		// The renderer is sized to the full limit, so slots the queue has not filled yet are
		// placed on the zero line.
		if (data.queue.Count < data.size)
		{
			for (int i = data.queue.Count; i < data.size; i++)
			{
				data.lineRenderer.SetPosition(i, new Vector3(GetX(i, data.size), 0.0f, zValue));
			}
		}
	}
	
	Vector3 FloatToVector3(float point)
	{
		counter++;
		return new Vector3(GetX(counter, globalLimit), point * yScale, zValue);
	}
	
	/// <summary>
	/// Example: a 16:9 screen gives aspect 1.78 and width 3.56, so with limit 100, x 0 maps to
	/// -1.78 and x 50 maps to 0.5 * 3.56 - 1.78 = 0.
	/// </summary>
	float GetX(float x, float limit)
	{
		return (x / limit) * chartMaxX - aspectRatio;
	}
}
