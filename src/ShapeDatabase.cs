/*
 * Holds the shape master table, filled from wrapped JSON or the server response, and finds a Shape
 * by ShapeId. Each Shape carries a square flag, a point limit and ordered x/y coordinates.
 */
using System;
using UnityEngine;
using static WebApiManager;

public class ShapeDatabase
{
	[System.Serializable]
	public class shapes
	{
		public Shape[] info;
	}
	shapes shapeTable;

	public void SetupList(string json)
	{
		shapeTable = JsonUtility.FromJson<shapes>("{ \"info\": " + json + "}");
		setupList();
	}

	public bool SetupList(ApiMaster.Response response) {
		if (response.m_shape != null && response.m_shape.Length > 0) {
			shapeTable = new shapes();
			shapeTable.info = response.m_shape;
			setupList();
			return true;
		}
		return false;
	}

	void setupList()
	{
	}

	public Shape GetShape(int id)
	{
		// Returns null when no shape has this id.
		return Array.Find( shapeTable.info, (c) => c.ShapeId == id );
	}
}
[Serializable]
public class Shape
{
	public int			ShapeId;			// shape_id			ゲームに登場する円陣IDです。
	public bool			IsSquare;			// is_square		四角の場合はtrue
	public int			MaxProcessCount;	// max_process_count	円陣の点の最大数です。
	public Vector2[]	List;				// api_m_shape.api_shape_list	x / yの座標リストです。展開シート参照。展開シート次第では座標がシフトしても配列は常に始点 / x0y0から
	public int[]        OrderNo;            // order_no         x / yの配置順番リスト
}
