/**
 * @file   PlayerNameInputWindow.cs
 *
 * @brief  プレイヤ名入力ウィンドウ
 */


using System.Collections;

using TMPro;

using UnityEngine;


namespace UI
{
    /// <summary>
    /// Name entry window. Input is filtered one character at a time, OK accepts only a non-empty
    /// name within the field's limit, and the animated close plays OUT before deactivating.
    /// ShowWindow picks which button group is visible.
    /// </summary>
    public class PlayerNameInputWindow : EngineBehaviour
    {
        public TMP_InputField NameInput;

        /// <summary>
        /// Alternative button groups; ShowWindow activates only the one at button_id.
        /// </summary>
        public GameObject[] ButtonRoot;

        public Animator animator;

        public string Name
        {
            get { return NameInput.text; }
            set { NameInput.text = value; }
        }

        public bool IsShowing => gameObject.activeSelf;

        private void Awake()
        {
            RegisterButtons(gameObject);
        }

        // Start is called before the first frame update
        private void Start()
        {
            // Starts hidden with no sound or animation, because the immediate path just
            // deactivates the object.
            HideWindow(true);

            // Only the typed character decides acceptance; the current text and caret index are
            // ignored.
            NameInput.onValidateInput += (
                string input,
                int charIndex,
                char addedChar) => onValidateText(addedChar);
        }

        public void ShowWindow(int button_id = 0)
        {
            gameObject.SetActive(true);

            for (var i = 0; i < ButtonRoot.Length; i++)
            {
                // An id outside the array leaves every group hidden.
                ButtonRoot[i].SetActive(i == button_id);
            }

            EngineSingleton<CriAudioManager>.Instance.PlaySound(SoundId.SE_0050_Open);
        }

        public void HideWindow(bool immediate = true)
        {
            //ニックネームはtrueで呼ばれる（アニメーションなしはここでゲームオブジェクトをオフにしている）
            if (immediate)
            {
                // The immediate path has no close sound and no animation. The animated path ends
                // by coming back here with the default of true.
                gameObject.SetActive(false);
            }
            else
            {
                EngineSingleton<CriAudioManager>.Instance.PlaySound(SoundId.SE_0060_Close);
                StartCoroutine(hideWindow());
            }
        }

        private IEnumerator hideWindow()
        {
            // Without an animator the window closes at once.
            if (animator != null)
            {
                animator.Play("OUT");

                // update via animator
                yield return null;
                // The yield above lets the animator enter OUT first. Reading normalizedTime right
                // after Play could still report the previous, finished state and close the window
                // too early.
                yield return new WaitUntil(() => 
                    (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f));
            }

            HideWindow();
        }

        private char onValidateText(char charToValidate)
        {
            var validChars =
                "キャンセルOKはいえloading通信エラータイトへ戻りますよろしでか？ゲムを終了ctpプレてただくめに外部スジのファアク許可必要があリ設定画面「」項目権限さＯＫ開ミナ回復。ッシュ、ダウロド済みデ消去<r=#f0>中削除れせん/成功き注意！異なるS間引継ぎ行う場合元残っヤとぐ前端末らじパワ発ユザIDメモ取ョこお入力Twe連携違も一度完認証失敗ち版遊ござ報酬ゼBX確サ承太郎仗助ノ家生紳士的青年石仮不死身吸血鬼化ィオ対抗べ波紋法学び壮絶戦ぞむ孫つ使以上強敵柱男運命ギピチ持抜け武器闘母ホ倒仲共向能精密動得杜王町住普段優髪型誇悪言わ我忘ほど激怒ケガや壊・本名汐華初流乃（ば）息子首星物体与ゴペ !\"%&()*+,-.123456789:;?ACEFGHJLMNPQRUVWYZ[\\]_`bhjkmqsuvxyz{|}~×―“”…※Ⅰ→⇒─◯♥♪　〃々『』【】〜ぁぃぅぇぉげずぜそぢづぬねぱひぴふぶぷぺぼぽゃゅゆょゎゐゑゥェォカグコズソゾヂツヅテニヌネハバヒビブヘベボポマヨヮヰヱヲヴヶ丁七万丈三下且世丘丙両並串丸丹主丼久之乏乗乙九乞也乱乳乾亀予争事二互五井亜亡交享京亭人仁仇今介仏仕他付仙代令仰件任企伎伏伐休会伝伯伴伸伺似但位低佐何余作佳併例侍供依価侮侯侵侶便係促俊俗保修俳俵俸俺倉個倍候借倣値倫倹偉偏停健側偵偶偽傍傑傘備催傲債傷傾僅働像僕僚僧儀億儒償兄充兆先光克免児党全八公六兵具典兼内円冊再冒冗写冠冥冬冶冷凄准凍凝凡処凶凸凹出刀刃分切刈刊刑列判別利到制刷券刹刺刻則剖剛剝剣剤副剰割創劇加劣努励労効劾勃勅勇勉勘務勝募勢勤勧勲勺勾匁匂包北匠匹区医匿十千升午半卑卒卓協南単博占印危即却卵卸卿厄厘厚原厳参又及友双反収叔受叙口古句叫召台史右号司各吉同后吏吐君吟否含吹呂呈呉告周呪味呼和咲咽哀品員哲哺唄唆唇唐唯唱唾商問啓善喉喚喜喝喩喪喫営嗅嗣嘆嘱嘲噴嚇囚四因団困囲図固国圏園土圧在地坂均坊坑坪垂垣埋城域執培基埼堀堂堅堆堕堤堪塀塁塊塑塔塗塚塞塡塩填塾境墓増墜墨墳墾壁壇壌声壱売変夏夕多夜夢大天夫央奇奈奉奏契奔奥奨奪奮女奴好如妃妄妊妖妙妥妨妬妹妻姉始姓委姫姻姿威娘娠娯婆婚婦婿媒媛嫁嫉嫌嫡嬢孔字存孝季孤宅宇守安宗官宙宛宜宝実客宣室宮宰害宴宵容宿寂寄富寒寛寝察寡寧審寮寸寺寿封専射将尉尊尋導小少尚就尺尻尼尽尾尿局居屈届屋屍展属層履屯山岐岡岩岬岳岸峠峡峰島崇崎崖崩嵐川州巡巣工左巧巨差己巻巾市布帆希帝帥師席帯帰帳常帽幅幕幣干平幸幹幻幼幽幾庁広床序底店府座庫庭庶康庸廃廉廊廣延廷建弁弄弊式弐弓弔弟弥弦弧弱張弾当彙形彦彩彫彰影役彼往征径待律後徐徒従御循微徳徴徹心忌忍志忙応忠快念怖思怠急性怨怪恋恐恒恣恥恨恩恭恵悔悟悠患悦悩悲悼情惑惜惧惨惰想愁愉愚愛感慄慈態慌慎慕慢慣慨慮慰慶憂憎憑憤憧憩憬憲憶憾懇懐懲懸戒戚戮戯戴戸房所扇扉手才打払扱扶批技抄把抑投折択披抱抵抹押抽担拉拍拐拒拓拘拙招拝拠拡括拭拳拶拷拾指挑挙挟挨挫振挿捉捕捗捜捨据捻掃授掌排掘掛採探接控推措掲描提揚換握揮援揺損搬搭搾摂摘摩摯撃撤撮撲擁操擦擬支改攻放政故敏救教敢散敬数整敷文斉斎斑斗料斜斤斥斬断新方施旅旋族旗既日旦旧旨早旬旺昆昇明易昔映春昧昨昭是昼時晩景晴晶暁暇暑暖暗暦暫暮暴曇曖曜曲更書曹曽替最月有服朕朗望朝期木未札朱朴机朽杉材村束条来杯東松板析枕林枚果枝枠枢枯架柄某染柔柳柵査柿栃栄栓校株核根格栽桁桃案桐桑桜桟梅梗梨械棄棋棒棚棟森棺椅植椎検業極楷楼楽概榴構様槽標模横樹橋機檻欄欠次欧欲欺款歌歓止正歩歯歳歴殉殊殖殴殺殻殿毀毎毒比毛氏民気水氷永氾汁求汎汗汚江池汰決汽沃沈沖沙没沢河沸油治沼沿況泉泊泌泡泣泥泰泳洋洗洞津洪活派浄浅浜浦浩浪浮浴海浸涙涯液涼淑淡淫深混添清渇渉渋渓減渡渦温測港湖湧湯湾湿満源準溝溶溺滅滋滑滝滞滴漁漂漆漏演漠漢漫漬漸潔潜潟潤潮潰澄濁濃濫濯瀬火灯灰災炉炊炎炭炸点為烈焔無焦然焼煎煙照煩煮熊熟熱燃燥爆爪爵父爽片牙牛牢牧牲特犠犬犯状狂狙狩独狭猛猟猫献猶猿獄獣獲玄率玉玩珍珠班現球理琴瑠璃璧環璽瓦瓶甘甚産用田由甲申界畏畑畔留畜畝略番畳畿疎疑疫疲疾病症痕痘痛痢痩痴瘍療癒癖登白百皆皇皮皿盆益盗盛盟監盤盲直相盾省眉看県真眠眺眼着睡督睦瞬瞭瞳矛矢知短矯砂研砕砲破硝硫硬碁碑磁磨礁礎示礼社祈祉祖祝神祥票祭禁禅禍福秀私秋科秒秘租秩称移程税稚種稲稼稽稿穀穂積穏穫穴究空突窃窒窓窟窮窯立竜章童競竹笑笛符第筆等筋筒答策箇箋算管箱箸節範築篤簡簿籍籠米粉粋粒粗粘粛粧糖糧糸系糾紀約紅納純紙級紛素紡索紫累細紹紺組経結絞絡給統絵絹続維綱網綻綿緊総緑緒線締編緩緯練緻縁縄縛縦縫縮績繁繊織繕繭繰缶罪置罰署罵罷羅羊美羞群羨義羽翁翌習翻翼老考者耐耕耗耳聖聞聴職肉肌肖肘肝股肢肥肩肪肯育肺胃胆背胎胞胴胸脂脅脇脈脊脚脱脳脹腎腐腕腫腰腸腹腺膚膜膝膨膳臆臓臣臨自臭至致臼興舌舎舗舞舟航般舶舷船艇艦良色艶芋芝芯花芳芸芽苗苛若苦英茂茎茨茶草荒荘荷菊菌菓菜萎落葉著葛葬蒸蓄蓋蔑蔵蔽薄薦薪薫薬藍藤藩藻蘇虎虐虚虜虞虫虹蚊蚕蛇蛍蛮蜂蜜融衆術街衛衝衡衣表衰衷袋袖被裁裂装裏裕補裸製裾複褐褒襟襲西覆覇見規視覚覧親観角解触訂訃計討訓託記訟訪訳訴診詐詔評詞詠詣試詩詫詮詰話該詳誉誌誓誕誘語誠誤説読誰課調談請論諦諧諭諮諸諾謀謁謄謎謙講謝謡謹識譜警議譲護讃谷豆豊豚象豪貌貝貞負財貢貧貨販貪貫責貯貴買貸費貼貿賀賂賃賄資賊賓賛賜賞賠賢賦質賭購贅贈赤赦走赴起超越趣足距跡路跳践踊踏踪蹴躍車軌軍軒軟転軸軽較載輔輝輩輪輸轄辛辞辣辱農辺辻込迅迎近返迫迭述迷追退送逃逆透逐逓途逝速造逮週進逸遂遅遇遍過道達遜遠遡遣遥適遭遮遵遷選遺避還那邦邪邸郊郡郭郵郷都酌配酎酒酔酢酪酵酷酸醒醜醸采釈里重野量金釜針釣鈍鈴鉄鉛鉢鉱銀銃銅銑銘銭鋭鋳鋼錘錠錦錬錮錯録鍋鍛鍵鎌鎖鎮鏡鐘鑑長門閉閑関閣閥閲闇阜阪防阻附降陛院陣陥陪陰陳陵陶陸険陽隅隆隊階随隔隙際障隠隣隷隻雄雅集雇雌雑離難雨雪雰雲零雷電需震霊霜霧露静非革靴韓音韻響頂頃順須預頑頒頓領頭頰頻頼題額顎顔顕願類顧風飛食飢飯飲飼飽飾餅養餌餓館香馬駄駅駆駐駒騎騒験騙騰驚骨骸髄高鬱魂魅魔魚鮮鯨鳥鳴鶏鶴鹿麓麗麦麺麻黄黒黙鼓鼻齢𠮟＆＋０１２３４５６７８９：ＡＢＣＤＥＦＧＨＩＪＬＭＮＰＱＲＳＴＵＶＷＸＹＺａｂｃｄｅｆｇｈｉｊｋｌｍｎｏｐｑｒｓｔｕｖｗｘｙｚ～･絆／揃溜©'ü甦疵捧％怯逢掟昂℃詭碗淵讐芭蕉蝉痙攣喰閻綺";
            // Whitelist lookup, done per UTF-16 char. Any character not in validChars becomes
            // '\0', which the input field treats as rejected, so it is not inserted.
            if (validChars.IndexOf(charToValidate) < 0)
            {
                charToValidate = '\0';
            }

            return charToValidate;
        }

        /** ニックネームのチェック
         * @retVal true :使用可能
         * @retVal false:使用不可
         */
        public bool NameCheck()
        {
            string input = NameInput.text;
            // 未入力チェック
            if (input == string.Empty || input.Length > NameInput.characterLimit)
            {
                return false;
            }
            return true;
        }

        public override bool ButtonClicked(ButtonBase buttonPressed)
        {
            switch (buttonPressed.ButtonID)
            {
                case EButtonID.Common_Window_Ok:
                    {
                        EngineSingleton<CriAudioManager>.Instance.PlaySound(SoundId.SE_0010_OK);

                        // An invalid name leaves the window open after the OK sound; only a valid
                        // name starts the animated close.
                        if (NameCheck() == true)
                        {
                            HideWindow(false);
                        }
                        break;
                    }
            }
            // Returns false for every button, handled or not.
            return false;
        }
    }
}
