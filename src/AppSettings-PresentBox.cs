/*
 * Holds the latest present box list from the server and its length, with 0 for a null list.
 */
using System;
using UnityEngine;

public partial class AppSettings
{
	[Serializable]
	public class PresentBox : appSettingBase
	{
		public int Count { get; set; }
		public WebApiManager.U_Box[] u_box;

		public PresentBox()
		{
		}

		public void Load(WebApiManager.U_Box[] box_list){
			u_box = box_list;
			Count = (u_box != null)? u_box.Length:0;
		}
	}
}
