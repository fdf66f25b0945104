/*
 * Animates a number in a Text toward a target. values holds the current value, the target and the
 * remaining difference. Each Update call moves the current value one step toward the target and
 * writes it using the stored format. SetValue repeats Update once per frame until the difference
 * is zero.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Home
{
	/// <summary>
	/// 数字表示用カウンター
	/// </summary>
	public class UIDigits
	{
		Text text;

		string format;

		// 0 : 現在値
		// 1 : 目標値
		// 2 : 差分
		double[] values = { 0, -1, 0 };

		/// <summary>
		/// デフォルトの秒数
		/// </summary>
		public const float DEFAULT_TIME = 0.5f;

		public UIDigits(Text text, double val, string _format = "N0")
		{
			this.text = text;
			values[0] = values[1] = val;
			values[2] = 0;
			format = _format;
			UpdateText();
		}

		/// <summary>
		/// カウンター更新
		/// </summary>
		/// <param name="val">目標値</param>
		public void Update(double val, float time = DEFAULT_TIME)
		{
			if (time == 0)
			{
				// time == 0 : 直接値を反映
				SetDirect(val);
				return;
			}

			// The difference is taken only when the target changes, so the step size stays fixed
			// for one target instead of shrinking as the value nears it.
			if (values[1] != val)
			{
				// 目標値更新
				values[1] = val;

				// 差分算出
				values[2] = values[1] - values[0];
			}

			if (values[2] != 0)
			{
				// 時間当たりの増減値算出
				double deltavalue = values[2] * ((1.0f / time) * Time.deltaTime);

				// 最低1にあげる
				if (deltavalue < 0)
				{
					if ( deltavalue > -1.0)
					{
						deltavalue = -1.0;
					}
				}
				else
				if (deltavalue > 0)
				{
					if (deltavalue < 1.0)
					{
						deltavalue = 1.0;
					}
				}

				values[0] += deltavalue;

				// 目標に到達したか判定
				if (values[2] > 0)
				{
					if (values[0] >= values[1])
					{
						values[0] = values[1];
						// 目標に到達したフラグ
						values[2] = 0;
					}
				}
				else
				if (values[2] < 0)
				{
					if (values[0] <= values[1])
					{
						values[0] = values[1];
						// 目標に到達したフラグ
						values[2] = 0;
					}
				}

				UpdateText();
			}
		}

		/// <summary>
		/// 目標の値に更新し終わるまで更新
		/// </summary>
		public System.Collections.IEnumerator SetValue(double val, float time = DEFAULT_TIME)
		{
			do
			{
				Update(val, time);
				yield return null;
			} while (values[2] != 0);
		}

		/// <summary>
		/// 直接値を反映
		/// </summary>
		public void SetDirect(double val)
		{
			values[0] = values[1] = val;
			values[2] = 0;
			UpdateText();
		}

		/// <summary>
		/// 表示更新
		/// </summary>
		public void UpdateText()
		{
			text.text = values[0].ToString(format);
		}

		/// <summary>
		/// 指定した文字列をそのまま表示
		/// </summary>
		public void SetText(string str)
		{
			text.text = str;
		}
	}
}
