using UnityEngine;
using System;


/**
 * JSON TextInfo情報
 * text_builtin.json/text_common.json から作成した情報
 */
[System.Serializable]
public class TextInfo {
	public string key;
	public string value;
}


/**
 * TextInfo配列
 */
public class TextDatabase
{
	/**
	 * JSON TextInfo情報
	 */
	[System.Serializable]
	public class builtin {
		public TextInfo[] info;
	}

	/**
	 * JSON TextInfo情報
	 */
	[System.Serializable]
	public class common {
		public TextInfo[] info;
	}



    private builtin builtinTable;
    private common commonTable;




//////////////////////////////////////
// text_builtin.json のTextInfo配列 //
////////////////////////////////////// 

    /**
     * JSON text を builtinTable(TextInfo配列) に変換
     */
    public void SetupBuiltIn(string json) {
        // The JSON file holds a bare array; JsonUtility cannot parse a top-level array, so it is
        // wrapped as the "info" field of builtin before parsing.
        builtinTable = JsonUtility.FromJson<builtin>("{ \"info\": " + json + "}");
    }


    /**
     * builtinTable(TextInfo配列 text_builtin.json) のkeyに対する value 文字列の有無
     *
     * @param key	text_builtin.json のkey
     * @return      有無
     */
    public bool HasBuiltInText(string key) {
		if (String.IsNullOrEmpty(key)) {
			return false;
		}

		// Throws if SetupBuiltIn has not run, since builtinTable is still null.
		var textInfo = Array.Find<TextInfo>(builtinTable.info, c => c.key == key);
		if (textInfo == null) {
			return false;
		}

        return true;
    }


    /**
     * builtinTable(TextInfo配列 text_builtin.json) のkeyに対する value 文字列を返します
     *
     * @param key	text_builtin.json のkey
     * @return      文字列
     */
    public string GetBuiltInText(string key) {
        // Dereferences the find result directly, so a missing key throws NullReferenceException;
        // call HasBuiltInText first when the key may be absent.
        return Array.Find<TextInfo>(builtinTable.info, c => c.key == key).value;
    }




////////////////////////////////////
// text_common.json のTextInfo配列 //
////////////////////////////////////

    /**
     * JSON text を commonTable(TextInfo配列) に変換
     */
    public void SetupCommon(string json) {
        // Same array wrapping as SetupBuiltIn, so the JSON must be a bare array of key/value
        // objects.
        commonTable = JsonUtility.FromJson<common>("{ \"info\": " + json + "}");
    }



    /**
     * commonTable(TextInfo text_common) のkeyに対する value 文字列の有無
	 *
     * @param key	text_common.json のkey
     * @return      有無
     */
    public bool HasCommonText(string key) {
		if (String.IsNullOrEmpty(key)) {
			return false;
		}

		var textInfo = Array.Find<TextInfo>(commonTable.info, c => c.key == key);
		if (textInfo == null) {
			return false;
		}

        return true;
    }


    /**
     * commonTable(TextInfo text_common) のkeyに対する value 文字列を返します
     *
     * @param key	text_common.json のkey
     * @return      文字列
     */
    public string GetCommonText(string key) {
        // Throws on a missing key just like GetBuiltInText; guard with HasCommonText.
        return Array.Find<TextInfo>(commonTable.info, c => c.key == key).value;
    }
}
