/*
 * Keeps two in-memory master tables: the gacha list and the prize list. Either table is built from
 * a JSON array or from web API response arrays. Building the gacha table converts each server
 * record to a GachaInfo, turns its start and end dates into Unix seconds and resets RemainCount to
 * LimitCount; UpdateGacha then lowers RemainCount using per-user draw counts. Building the prize
 * table stores lottery entries first and box entries after them in one array, and reduces box
 * stock by what the user has already drawn. Every lookup is a linear scan and needs a table set up
 * beforehand.
 */
using System;
using UnityEngine;

public class GachaDatabase
{
    #region sub-class

    /// <summary>
    /// ガシャテーブルを保持します
    /// </summary>
    [Serializable]
    public class gacha
    {
        public GachaInfo[] info;
    }

    /// <summary>
    /// ガシャ排出テーブルを保持します
    /// </summary>
    [Serializable]
    public class prize
    {
        public PrizeInfo[] info;
    }

    #endregion

    private gacha gachaTable;	// ガシャテーブル
    private prize prizeTable;	// 排出テーブル

    #region api method

    /// <summary>
    /// ガシャリストを設定する
    /// </summary>
    /// <param name="json">josn文字列</param>
    public void SetupGacha(string json)
    {
        // JsonUtility cannot parse a top-level JSON array, so the array is wrapped as the "info"
        // field of an object, which maps onto gacha.info.
        json = "{ \"info\": " + json + "}";
        this.gachaTable = JsonUtility.FromJson<gacha>(json);
        // The JSON path applies no per-user counts, so every entry ends with RemainCount equal to
        // LimitCount.
        this.setupGacha();
    }

    /// <summary>
    /// API結果からガシャリストを設定する
    /// </summary>
    public bool SetupGacha(WebApiManager.ApiTutorialGashaList.Response response)
    {
        // The tutorial response carries only the master list, so no per-user counts are applied.
        return this.SetupGacha(response.m_gasha);
    }

    /// <summary>
    /// API結果からガシャリストを設定する
    /// </summary>
    public bool SetupGacha(WebApiManager.ApiGashaList.Response response)
    {
        // UpdateGacha runs only after a rebuild, so it subtracts from freshly reset counts. When
        // m_gasha is empty the previous table and counts are kept, and false is returned.
        if (this.SetupGacha(response.m_gasha))
        {
            UpdateGacha(response.u_gasha);
            return true;
        }
        return false;
    }

    //	API結果からガシャリストを更新する
    public bool SetupGacha(WebApiManager.M_Gasha[] m_gasha_list)
    {
        // A null or empty list leaves any earlier table untouched and returns false.
        if (m_gasha_list != null && m_gasha_list.Length > 0)
        {
            int num = m_gasha_list.Length;

            // A new table replaces the old one, so any RemainCount values adjusted earlier are
            // discarded.
            this.gachaTable = new gacha();
            this.gachaTable.info = new GachaInfo[num];

            for (int i = 0; i < num; i++)
            {
                WebApiManager.M_Gasha m_gasha = m_gasha_list[i];
                this.gachaTable.info[i] = new GachaInfo();
                this.gachaTable.info[i].Id = m_gasha.gasha_id;
                this.gachaTable.info[i].Name = m_gasha.gasha_name;
                this.gachaTable.info[i].Type = m_gasha.gasha_type;
                this.gachaTable.info[i].Coin = m_gasha.consume_coin;
                this.gachaTable.info[i].Coin10 = m_gasha.consume_coin_multi;
                this.gachaTable.info[i].Dia = m_gasha.consume_dia;
                this.gachaTable.info[i].Dia10 = m_gasha.consume_dia_multi;
                this.gachaTable.info[i].PaidDia = m_gasha.consume_purchase_dia;
                this.gachaTable.info[i].PaidDia10 = m_gasha.consume_purchase_dia_multi;
                // Each gacha has two ticket slots, the general ticket and the specific one, and
                // each slot has a single-draw count and a 10-draw count.
                this.gachaTable.info[i].Ticket1 = new GachaConsumeTicket();
                this.gachaTable.info[i].Ticket1.Id = m_gasha.gasha_ticket_id;
                this.gachaTable.info[i].Ticket1.Num = m_gasha.consume_ticket;
                this.gachaTable.info[i].Ticket1.Num10 = m_gasha.consume_ticket_multi;
                this.gachaTable.info[i].Ticket2 = new GachaConsumeTicket();
                this.gachaTable.info[i].Ticket2.Id = m_gasha.gasha_ticket_id_specific;
                this.gachaTable.info[i].Ticket2.Num = m_gasha.consume_ticket_specific;
                this.gachaTable.info[i].Ticket2.Num10 = m_gasha.consume_ticket_multi_specific;
                this.gachaTable.info[i].RewardIdBox = m_gasha.reward_management_id_box;
                this.gachaTable.info[i].RewardId10 = m_gasha.reward_management_id_multi;
                this.gachaTable.info[i].LimitCount = m_gasha.limit_count;
                // DateTime.Parse throws FormatException on a string it cannot read. The parsed
                // time is stored as the seconds value returned by AppClient.GetUnixSeconds.
                this.gachaTable.info[i].StartTime = AppClient.GetUnixSeconds(DateTime.Parse(m_gasha.op_date));
                this.gachaTable.info[i].EndTime = AppClient.GetUnixSeconds(DateTime.Parse(m_gasha.ed_date));
                this.gachaTable.info[i].NewsUrl = m_gasha.news_url;
                this.gachaTable.info[i].BannerFile = m_gasha.banner_url;
            }
            this.setupGacha();
            return true;
        }
        return false;
    }

    // ガシャテーブルセットアップ
    private void setupGacha()
    {
        for (int i = 0; i < this.gachaTable.info.Length; i++)
        {
            // Example: LimitCount 100 gives RemainCount 100 until UpdateGacha applies the user's
            // draws.
            this.gachaTable.info[i].RemainCount = this.gachaTable.info[i].LimitCount;
        }
    }

    // ガシャ配布済み数更新
    public void UpdateGacha(WebApiManager.U_Gasha[] u_gasha_list)
    {
        if (u_gasha_list != null)
        {
            for (int i = 0; i < u_gasha_list.Length; i++)
            {
                WebApiManager.U_Gasha u_gasha = u_gasha_list[i];
                // Records whose gasha_id is not in the table are skipped.
                GachaInfo gachaInfo = GetGacha(u_gasha.gasha_id);
                if (gachaInfo != null)
                {
                    // Each matching record sets RemainCount from LimitCount rather than adding to
                    // it, so a second record with the same id replaces the first. Example:
                    // LimitCount 10 and count 12 give -2, which is then clamped to 0.
                    gachaInfo.RemainCount = gachaInfo.LimitCount - u_gasha.count;
                    if (gachaInfo.RemainCount < 0)
                    {
                        gachaInfo.RemainCount = 0;
                    }
                }
            }
        }
    }

    /// <summary>
    /// ガシャの登録数を取得する
    /// </summary>
    public int GetGachaCount()
    {
        // Needs a gacha table that was set up beforehand.
        return this.gachaTable.info.Length;
    }

    /// <summary>
    /// 登録されているガシャ情報全てを取得する
    /// </summary>
    public GachaInfo[] GetGachaAll()
    {
        // Returns the table's own array, not a copy, so changes made through it affect later
        // lookups.
        return this.gachaTable.info;
    }

    /// <summary>
    /// ガシャ情報を取得する
    /// </summary>
    public GachaInfo GetGacha(int gacha_id)
    {
        // Returns the first entry with the id, or null when there is none.
        return Array.Find(this.gachaTable.info, ((GachaInfo c) => { return c.Id == gacha_id; }));
    }

    /// <summary>
    /// 開催中のガシャを取得する
    /// </summary>
    public GachaInfo[] GetActiveGachaByType(GachaType gacha_type)
    {
        return Array.FindAll(this.gachaTable.info, delegate (GachaInfo c)
        {
            if (c.Type == gacha_type)
            {
                // Start and end are stored as seconds after AppClient.BaseUnixTime and rebuilt as
                // DateTimes for the comparison.
                DateTime sd = AppClient.BaseUnixTime + TimeSpan.FromSeconds((double)c.StartTime);
                DateTime ed = AppClient.BaseUnixTime + TimeSpan.FromSeconds((double)c.EndTime);
                DateTime today = AppClient.CurrentDateTime;
                // Both bounds are strict. With start 1000 and end 2000, a current time of exactly
                // 1000 or 2000 seconds does not count as active.
                return ((sd < today) && (ed > today));
            }
            return false;
        }
        );
    }

    /// <summary>
    /// 開催中のガシャを取得する
    /// </summary>
    public GachaInfo[] GetActiveGachaAll()
    {
        // Applies the same strict open-window test as GetActiveGachaByType, but to every type.
        return Array.FindAll(this.gachaTable.info, delegate (GachaInfo c)
        {
            DateTime sd = AppClient.BaseUnixTime + TimeSpan.FromSeconds((double)c.StartTime);
            DateTime ed = AppClient.BaseUnixTime + TimeSpan.FromSeconds((double)c.EndTime);
            DateTime today = AppClient.CurrentDateTime;
            return ((sd < today) && (ed > today));
        }
        );
    }

    /// <summary>
    /// ガシャ情報の名称を取得する
    /// </summary>
    public string GetGachaName(int gacha_id)
    {
        // The id must be in the table, because the name is read straight from the lookup result.
        return this.GetGacha(gacha_id).Name;
    }

    #endregion

    #region api method

    /// <summary>
    /// 排出リストを設定する
    /// </summary>
    /// <param name="json">josn文字列</param>
    public void SetupPrize(string json)
    {
        // Wrapped the same way as the gacha JSON so that JsonUtility fills prize.info.
        json = "{ \"info\": " + json + "}";
        this.prizeTable = JsonUtility.FromJson<prize>(json);
        for (int i = 0; i < this.prizeTable.info.Length; i++)
        {
            PrizeInfo info = this.prizeTable.info[i];
            // The JSON path has no per-user data, so every entry starts with full stock.
            info.Remain = info.Num;
        }
        this.setupPrize();
    }

    /// <summary>
    /// API結果から排出リストを設定する
    /// </summary>
    public bool SetupPrize(WebApiManager.ApiGashaList.Response response)
    {
        // A null array counts as zero entries, so a response may carry only lottery entries or
        // only box entries.
        int lotteryCount = response.m_gasha_lottery != null ? response.m_gasha_lottery.Length : 0;
        int boxCount = response.m_gasha_box != null ? response.m_gasha_box.Length : 0;
        int totalCount = lotteryCount + boxCount;
        // When both arrays are empty the previous prize table is kept and false is returned.
        if (totalCount > 0)
        {
            WebApiManager.M_GashaCategory[] gashaCategories = response.m_gasha_category;

            this.prizeTable = new prize();
            this.prizeTable.info = new PrizeInfo[totalCount];

            int pos = 0;

            if (lotteryCount > 0)
            {
                for (int i = 0; i < lotteryCount; i++)
                {
                    WebApiManager.M_GashaLottery m_gasha_lottery = response.m_gasha_lottery[i];
                    this.prizeTable.info[pos + i] = new PrizeInfo();
                    this.prizeTable.info[pos + i].Id = m_gasha_lottery.gasha_id;
                    // The numeric category id is cast directly to PrizeGroup. Box entries get no
                    // Group here.
                    this.prizeTable.info[pos + i].Group = (PrizeGroup)m_gasha_lottery.gasha_category_id;
                    this.prizeTable.info[pos + i].UnitId = m_gasha_lottery.unit_id;
                    // A lottery entry always counts as a single unit, with Num and Remain both set
                    // to 1.
                    this.prizeTable.info[pos + i].Remain = this.prizeTable.info[pos + i].Num = 1;

                    // Array.Find rejects a null array, so m_gasha_category must be present
                    // whenever lottery entries exist. If no category matches, PickupFlag keeps its
                    // default value.
                    WebApiManager.M_GashaCategory gashaCategory = Array.Find(gashaCategories, (WebApiManager.M_GashaCategory c) => { return c.gasha_category_id == m_gasha_lottery.gasha_category_id; });
                    if (gashaCategory != null)
                    {
                        this.prizeTable.info[pos + i].PickupFlag = gashaCategory.pickup_flag;
                    }
                }

                // Box entries are placed after the lottery entries. Example: with 3 lottery and 2
                // box entries, the boxes go to indices 3 and 4.
                pos += lotteryCount;
            }

            if (boxCount > 0)
            {
                for (int i = 0; i < boxCount; i++)
                {
                    WebApiManager.M_GashaBox m_gasha_box = response.m_gasha_box[i];
                    this.prizeTable.info[pos + i] = new PrizeInfo();
                    this.prizeTable.info[pos + i].Id = m_gasha_box.gasha_id;
                    this.prizeTable.info[pos + i].UnitId = m_gasha_box.unit_id;
                    this.prizeTable.info[pos + i].BoxId = m_gasha_box.gasha_box_id;
                    // Stock starts at the box's unit_count and is reduced by the user's drawn
                    // count. Example: 5 units with 2 drawn leave Remain 3. There is no clamp here,
                    // so a drawn count above unit_count leaves a negative Remain.
                    this.prizeTable.info[pos + i].Remain = this.prizeTable.info[pos + i].Num = m_gasha_box.unit_count;

                    // Without user box data no reduction is made.
                    WebApiManager.U_GashaBox box = response.u_gasha_box != null ? Array.Find(response.u_gasha_box, (WebApiManager.U_GashaBox c) => { return c.gasha_box_id == m_gasha_box.gasha_box_id; }) : null;
                    if (box != null)
                    {
                        this.prizeTable.info[pos + i].Remain -= box.unit_count;
                    }
                }
            }
            this.setupPrize();
            return true;
        }
        return false;
    }

    /// <summary>
    /// API結果から排出リストを設定する
    /// </summary>
    public bool SetupPrize(WebApiManager.ApiTutorialGashaList.Response response)
    {
        // The tutorial list has no lottery entries, so the table holds only box entries at full
        // stock.
        int lotteryCount = 0;
        int boxCount = response.m_gasha_box != null ? response.m_gasha_box.Length : 0;
        int totalCount = lotteryCount + boxCount;
        if (totalCount > 0)
        {
            this.prizeTable = new prize();
            this.prizeTable.info = new PrizeInfo[totalCount];

            int pos = 0;
            if (boxCount > 0)
            {
                for (int i = 0; i < boxCount; i++)
                {
                    WebApiManager.M_GashaBox m_gasha_box = response.m_gasha_box[i];
                    this.prizeTable.info[pos + i] = new PrizeInfo();
                    this.prizeTable.info[pos + i].Id = m_gasha_box.gasha_id;
                    this.prizeTable.info[pos + i].UnitId = m_gasha_box.unit_id;
                    this.prizeTable.info[pos + i].BoxId = m_gasha_box.gasha_box_id;
                    this.prizeTable.info[pos + i].Num = this.prizeTable.info[pos + i].Remain = m_gasha_box.unit_count;
                }
            }
            this.setupPrize();
            return true;
        }
        return false;
    }

    // 排出テーブルセットアップ
    private void setupPrize()
    {
    }

    // 排出テーブル更新
    public void UpdatePrize(WebApiManager.U_GashaBox[] u_gasha_box)
    {
        // Each record lowers by one the first prize entry whose BoxId matches. Two records for the
        // same box lower it by 2, whatever unit_count the record carries.
        for (int i = 0; i < u_gasha_box.Length; i++)
        {
            PrizeInfo prizeInfo = Array.Find(this.prizeTable.info, ((PrizeInfo c) => { return c.BoxId == u_gasha_box[i].gasha_box_id; }));
            if (prizeInfo != null)
            {
                prizeInfo.Remain--;
            }
        }
    }

    /// <summary>
    /// 排出情報取得
    /// </summary>
    public PrizeInfo GetPrize(int gacha_id)
    {
        // Returns the first entry for the gacha, which is a lottery entry whenever that gacha has
        // both kinds.
        return Array.Find(this.prizeTable.info, ((PrizeInfo c) => { return c.Id == gacha_id; }));
    }

    /// <summary>
    /// 排出情報取得
    /// </summary>
    public PrizeInfo[] GetPrizeAll(int gacha_id)
    {
        // Results keep table order: lottery entries first, then box entries.
        return Array.FindAll(this.prizeTable.info, ((PrizeInfo c) => { return c.Id == gacha_id; }));
    }

    #endregion
}
