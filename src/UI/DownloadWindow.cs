/*
 * Shows asset bundle download progress while the user pages through character cards. Start waits
 * for master data, builds a FlickCtl over charaRoot's children and hooks the ButtonEx arrows.
 * Flick drags, handled in Update, and arrow presses, handled in onClickedArrow, both end in
 * setArrowButton, which refreshes the page dots, the arrows and the character texts. StartDownload
 * runs download, which weights progress by bundle size, repeats the whole download after an error
 * and sets IsDone on completion.
 */
using System.Collections;
using System.Collections.Generic;
using UI.Home;
using UnityEngine;
using UnityEngine.Events;

namespace UI
{
    public class DownloadWindow : MonoBehaviour
    {
        public CommonGauge progressBar;
        public TMPro.TextMeshProUGUI progressText;
        public GameObject loadingTicker;
        public Transform charaRoot;
        public TMPro.TextMeshProUGUI charaNameText;
        public TMPro.TextMeshProUGUI charaDescText;
        RubyTextMeshProUGUI rubyNameText;
        public Animator[] pageAnim;
        public ButtonEx[] arrowButton;

        int page;
        int maxpages;

        public static float PAGE_WIDTH { get { return 640.0f; } }

        /// <summary>
        /// Indexed by page. Random.Range(0, 5) yields 0 to 4 and setArrowButton indexes both arrays
        /// with page up to maxpages - 1, so pageAnim needs exactly five entries.
        /// </summary>
        ulong[] units = { 10010000, 20010000, 30010000, 40010000, 50010000 };
        FlickCtl flickCtl;
        Vector3 charaPos;
        public bool IsDone { get; private set; }
        public bool IsError { get; private set; }

        IEnumerator Start()
        {
            setProgress( 0.0f );
            loadingTicker.SetActive( false );
            charaNameText.text = string.Empty;
            charaDescText.text = string.Empty;

            // The name is set through this component in setArrowButton, not through
            // charaNameText.text directly.
            rubyNameText = charaNameText.gameObject.AddComponent<RubyTextMeshProUGUI>();

            page = UnityEngine.Random.Range( 0, 5 );
            maxpages = pageAnim.Length;
            for( int i = 0; i < maxpages; ++i ) {
                pageAnim[i].Play( "off" );
            }
            yield return null;
            // Names and descriptions come from CharacterDatabase, so nothing that calls
            // setArrowButton may run before this wait ends.
            yield return new WaitUntil( () => ResourceManager.IsMasterDataReady );
            List<GameObject> objs = new List<GameObject>();
            for( int i = 0; i < charaRoot.childCount; ++i ) {
                objs.Add( charaRoot.GetChild( i ).gameObject );
            }
            flickCtl = new FlickCtl( Engine.UiCamera, maxpages, objs, PAGE_WIDTH );
            flickCtl.ChangeCurrentPage( page, true );
            charaPos = charaRoot.localPosition;
            // charaPos keeps the resting position, and every later move is charaPos plus the flick
            // offset, so the offset never accumulates.
            charaRoot.localPosition = charaPos + flickCtl.Offset;
            setArrowButton();

            // onLongPress fires on press and repeats while held, so holding an arrow steps through
            // pages one after another.
            arrowButton[0].onLongPress.AddListener( () => { onClickedArrow( 0 ); } );
            arrowButton[1].onLongPress.AddListener( () => { onClickedArrow( 1 ); } );
        }

        /// <summary>
        /// 0 goes to the previous page and 1 to the next; presses at either end are ignored, and
        /// the old dot is switched off before page changes.
        /// </summary>
        void onClickedArrow( int n )
        {
            switch( n ) {
            case 0:
                if( page > 0 ) {
                    pageAnim[page].Play( "off" );
                    --page;
                    flickCtl.ChangeCurrentPage( page, false );
                    setArrowButton();
                    EngineSingleton<CriAudioManager>.Instance.PlaySound( SoundId.SE_0090_SlideUI, false );
                }
                break;
            case 1:
                if( page < (maxpages - 1) ) {
                    pageAnim[page].Play( "off" );
                    ++page;
                    flickCtl.ChangeCurrentPage( page, false );
                    setArrowButton();
                    EngineSingleton<CriAudioManager>.Instance.PlaySound( SoundId.SE_0090_SlideUI, false );
                }
                break;
            }
        }

        void setArrowButton()
        {
            arrowButton[0].gameObject.SetActive( page > 0 );
            arrowButton[1].gameObject.SetActive( page < (maxpages - 1) );
            pageAnim[page].Play( "on" );
            rubyNameText.SetText( ResourceManager.CharacterDatabase.GetCharacterRubyName( units[page] ) );
            charaDescText.text = ResourceManager.CharacterDatabase.GetCharacterDesc( units[page] );
        }

        void Update()
        {
            // flickCtl stays null until Start finishes waiting for master data, so dragging does
            // nothing before that.
            if( flickCtl != null && flickCtl.Update() ) {
                charaRoot.localPosition = charaPos + flickCtl.Offset;
                if( page != flickCtl.CurrentPage ) {
                    pageAnim[page].Play( "off" );
                    page = flickCtl.CurrentPage;
                    setArrowButton();
                    EngineSingleton<CriAudioManager>.Instance.PlaySound( SoundId.SE_0090_SlideUI, false );
                }
            }
        }

        void setProgress( float rate )
        {
            progressBar.SetGaugeRate( rate );
            // The percentage is truncated, not rounded: 0.456 shows as 45%.
            progressText.text = ((int)(rate * 100)).ToString() + "%";
        }

        public void StartDownload( string[] bundleNames )
        {
            StartCoroutine( download( bundleNames ) );
        }

        IEnumerator download( string[] bundleNames )
        {
            setProgress( 0 );
            loadingTicker.SetActive( true );
            IsDone = false;
            IsError = false;

            yield return new WaitUntil( () => AssetBundleManager.Initialized );

            long[] bundleSize;
            int len;
            // A null list means every bundle the manager knows about, with sizes taken from the
            // manager.
            if( bundleNames == null ) {
                bundleNames = AssetBundleManager.GetAllAssetBundleNames();
                bundleSize = AssetBundleManager.GetAllAssetBundleSize();
                len = bundleNames.Length;
            } else {
                len = bundleNames.Length;
                bundleSize = new long[len];
                for( int i = 0; i < len; ++i ) {
                    bundleSize[i] = AssetBundleManager.GetAssetBundleSize( bundleNames[i] );
                }
            }
            // Each bundle's share of the total size; sizes of 100 and 300 give 0.25 and 0.75.
            float[] bundleSizeRatio = new float[len];
            float bundleSizeTotal = 0;
            for( int i = 0; i < len; ++i ) {
                bundleSizeTotal += bundleSize[i];
            }
            for( int i = 0; i < len; ++i ) {
                bundleSizeRatio[i] = bundleSize[i] / bundleSizeTotal;
            }
            int index = 0;
            float rate = 0;
            // The whole list is requested again each time an attempt ends in error, and the loop
            // exits once an attempt completes.
            do {
                // Each attempt waits for its own result; a retry after an error starts clear.
                IsError = false;
                AssetBundleManager.DownloadAssetBundle( bundleNames, ( progress, fileIndex, isComplete, error ) => {
                    if( error != null ) {
                        setProgress( progress );
                        loadingTicker.SetActive( false );
                        IsError = true;
                    } else if( isComplete ) {
                        setProgress( progress );
                        loadingTicker.SetActive( false );
                        IsDone = true;
                    } else {
                        // When the callback moves to a later file, the shares of the files passed
                        // are added to rate. With shares 0.25 and 0.75, fileIndex 1 at progress
                        // 0.5 gives 0.25 + 0.75 * 0.5 = 0.625, shown as 62%.
                        if( index != fileIndex ) {
                            for( int i = index; i < fileIndex; ++i ) {
                                rate += bundleSizeRatio[i];
                            }
                            index = fileIndex;
                        }
                        setProgress( rate + bundleSizeRatio[fileIndex] * progress );
                    }
                } );
                // The callback may arrive on later frames, so this polls each frame until it
                // reports an error or completion.
                for( ; ; ) {
                    yield return null;
                    if( IsError ) {
                        break;
                    } else if( IsDone ) {
                        break;
                    }
                }
            } while( IsError );
        }
    }
}
