/*
 * Plays background music, a separate one-at-a-time sp sound and any number of overlapping effects,
 * each on its own AudioSource added to this persistent singleton object. Every source is wrapped
 * in a _SourceNode that counts remaining plays; Update ticks all of them, and an effect node that
 * runs out broadcasts EV_VoiceFinish with the uuid its play call returned. Clips load from
 * Resources under Game/sounds/. A play flagged single blocks later non-single effects until it
 * ends or is stopped, and IsCloseAllSound stops effects and pauses the music until it is cleared.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 真正的背景音乐管理，有背景音乐控制，音效控制，动画等如何播放音效也应该放在这里
/// 背景音乐等待显式播放...
/// The sound manager.
/// </summary>
public class SoundManager : MonoBehaviour
{
        #region ***如何播放一个背景音乐***
    
        /*
         * ** 音效资源放置在resources文件夹下面
         * ** 直接进行播放
         * 
         * */

        #endregion

        private static int sourceUUID = 1001;
        #region ***播放相互独立的三个声音(背景，音效，语音)***

        /*
         * **
         * ** 音效可以选择资源名称前缀加以区分，比如：e_ , s_ , ui_ 
         * ** " , i_ " which respectively represents
         * ** "Environmental Sound" ,
         * ** "System Sound" ,
         * ** "User interface " .
         * **
         * */

        #endregion

        private static SoundManager _instance;

        [SerializeField]
        private AudioListener m_listener;

        [SerializeField]
        private _SourceNode m_BGSource;

        /// <summary>
        /// The one sp channel; each SpVoice call replaces whatever it was playing.
        /// </summary>
        private _SourceNode m_spSource;

        /// <summary>
        /// True while an effect started with single is still marked on its node; LoadAndPlay and
        /// PlayVoice then refuse non-single effects.
        /// </summary>
        private bool m_single;

        private bool m_isCloseAllSound;

        public bool IsCloseAllSound
        {
            get { return m_isCloseAllSound; }
            // The field is set first because ResumeBgSound checks it and would do nothing on
            // reopening otherwise. Reopening resumes only the music; stopped effects stay stopped.
            set
            {
                m_isCloseAllSound = value;
                if (m_isCloseAllSound)
                {
                    _willSingle = false;
                    Instance.StopAllVoice();
                    Instance.PauseBgSound();
                }
                else
                {
                    Instance.ResumeBgSound();
                }
            }
        }
        //一般音效集合
        private List<_SourceNode> m_source = new List<_SourceNode>();
        //声音大小
        private float m_voiceVolume = 1;
        private string SoundPath(string name)
        {
            return "Game/sounds/" + name;
        }

        public static bool Valied
        {
            get { return _instance != null; }
        }

        public static SoundManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    GameObject gameObj = new GameObject();
                    gameObj.AddComponent<SoundManager>();
                    gameObj.transform.position = Vector3.zero;
                    gameObj.SetActive(true);
                }

                return _instance;
            }
        }
        public void Init()
        {
        }


        /// <summary>
        /// Any later instance destroys its GameObject, so the first keeps the listener and the
        /// sources.
        /// </summary>
        void Awake()
        {
            if (_instance != null)
            {
                GameObject.DestroyObject(gameObject);
                return;
            }
            _instance = this;
            //SoundManager 唯一.
            GameObject.DontDestroyOnLoad(gameObject);
            gameObject.name = "SoundManager";

            if (this.gameObject.GetComponent<AudioListener>() == null)
            {
                this.gameObject.AddComponent<AudioListener>();
            }

            // Whatever was serialized into m_BGSource is replaced by a fresh node on a newly added
            // AudioSource.
            m_BGSource = new _SourceNode();
            m_BGSource.source = gameObject.AddComponent<AudioSource>();

            m_spSource = new _SourceNode();
            m_spSource.source = gameObject.AddComponent<AudioSource>();

        }

        // Use this for initialization
        void Start()
        {
        }

        /// <summary>
        /// Wraps one AudioSource with a play count, the uuid handed to callers and the single flag;
        /// work marks a play that Update should still track.
        /// </summary>
        private class _SourceNode
        {
            public bool work;
            public AudioSource source;
            public int loop;
            public int uuid;
            public bool single;

            public void Update()
            {
                if (source.enabled)
                {
                    if (work && !source.isPlaying)
                    {
                        // With loop 3: the first play ends, loop becomes 2 and it replays; then 1
                        // and it replays; then 0 and work clears, so three plays in all. A
                        // negative or zero start value never reaches 0 here.
                        loop--;
                        if (loop == 0)
                            work = false;
                        else
                            source.Play();
                    }
                }
            }

            /// <summary>
            /// ev decides whether EV_VoiceFinish is broadcast; nothing is broadcast, and the clip
            /// stays, when the node works but its source has already stopped.
            /// </summary>
            public void Stop(bool ev)
            {
                if (source.enabled)
                {
                    if (work)
                    {
                        if (source.isPlaying)
                        {
                            source.clip = null;
                            source.Stop();
                            work = false;
                            if (ev)
                            {
                                EventDispatcher.Broadcast(EventName.EV_VoiceFinish, uuid);
                            }
                        }
                    }
                    else
                    {
                        // A node paused by Pause has no work flag; its clip goes too, so Resume
                        // does not restart what was stopped.
                        source.clip = null;
                    }
                }
            }

            public void Pause()
            {
				
				if(source.isPlaying)
				{
					source.Pause();
                    // Clearing work keeps Update from treating the paused source, which reports
                    // not playing, as finished and counting it down or replaying it.
                    work = false;
				}
            }

            public void Resume()
            {
                if (source.clip != null)
                {
                    source.Play();
                    work = true;
                }
            }
        }

        // Update is called once per frame
        void Update()
        {
            for (int i = 0; i < m_source.Count; i++)
            {
                // Only effect nodes broadcast on finishing, and only when their count runs out in
                // this tick; the music and sp nodes below are ticked without any event.
                if (m_source[i].work)
                {
                    m_source[i].Update();
                    if (!m_source[i].work)
                    {
                        if (m_source[i].single)
                        {
                            // Clearing single on the node and the manager lets non-single effects
                            // play again.
                            m_source[i].single = false;
                            m_single = false;
                        }
                        EventDispatcher.Broadcast(EventName.EV_VoiceFinish, m_source[i].uuid);
                    }
                }
            }
            if (m_BGSource != null)
            {
                m_BGSource.Update();
            }
            if (m_spSource != null)
            {
                m_spSource.Update();
            }
        }

        public void StopAll()
        {
            StopAllVoice();
            StopBgSound();
            SpStop();
        }

        /// <summary>
        /// Sets the voice volume.
        /// </summary>
        /// <param name="v">V.</param>
        public void SetVoiceVolume(float v)
        {
            // Stored so sources added or restarted later by PlayVoice get the same volume; music
            // and sp volumes are not changed here.
            m_voiceVolume = v;
            for (int i = 0; i < m_source.Count; i++)
            {
                if (m_source[i] != null && m_source[i].source != null)
                {
                    m_source[i].source.volume = m_voiceVolume;
                }
            }
        }
        public void StopAllVoice()
        {
            for (int i = 0; i < m_source.Count; i++)
            {
                m_source[i].Stop(false);
            }

            // Also drops the single lock and any pending SetWillSingle request.
            m_single = false;
            _willSingle = false;
        }

        /// <summary>
        /// Sets the background value.is added by user 
        /// </summary>
        /// <param name="v">V.</param>
        public void SetBgVolume(float v)
        {
            {
                // The volume lives only on the AudioSource; PlayBGSound does not reset it.
                if (m_BGSource != null && m_BGSource.source != null)
                {
                    m_BGSource.source.volume = v;
                }
            }
        }

        private string bgName = string.Empty;
        public void PlayBGSound(AudioClip clip, string name, bool forceChange = false)
        {
            // A paused track counts as not playing, so a call with the same name restarts it from
            // the start; forceChange restarts it even while it plays.
            if (IsBgSoundPlaying() && bgName.Equals(name)&&!forceChange)
            {
                return;
            }
            // A null clip leaves the current music and bgName as they were.
            if (clip != null)
            {
                m_BGSource.source.Stop();
                m_BGSource.source.clip = clip;
                m_BGSource.source.loop = true;
                m_BGSource.source.Play();
                m_BGSource.work = true;
                // -1 never counts down to 0, and with AudioSource.loop set the source keeps
                // playing, so Update never ends this node.
                m_BGSource.loop = -1;
                bgName = name;
            }
            // With sound closed the music still starts and is paused at once, keeping its clip so
            // ResumeBgSound can continue it later.
            if (m_isCloseAllSound)
                PauseBgSound();
        }
        public void PlayBGSound(string id, bool forceChange = false)
        {
            if (IsBgSoundPlaying() && bgName.Equals(id) && !forceChange)
            {
                return;
            }
            AudioClip clip = Resources.Load<AudioClip>(SoundPath(id));
            if (clip != null)
            {
                m_BGSource.source.Stop();
                m_BGSource.source.clip = clip;
                m_BGSource.source.loop = true;
                m_BGSource.source.Play();
                m_BGSource.work = true;
                m_BGSource.loop = -1;
                bgName = id;
            }
            if(m_isCloseAllSound)
                PauseBgSound();
        }

       public bool IsBgSoundPlaying()
        {
           return m_BGSource.source.clip!=null &&m_BGSource.source.isPlaying;
        }

        public void StopBgSound()
        {
            m_BGSource.Stop(false);
            bgName = string.Empty;
        }

        public void PauseBgSound()
        {

            m_BGSource.Pause();
        }

        public void ResumeBgSound()
        {
            if (m_isCloseAllSound)
                return;
            m_BGSource.Resume();
        }

        /// <summary>
        /// 无法终止
        /// </summary>
        /// <param name="soundId">Sound identifier.</param>
        /// <param name="loop">Loop.</param>
        public static int SSpVoice(string soundId, int loop = 1)
        {
            // Checks Valied instead of Instance, so no manager is created; -1 means no instance or
            // no clip.
            if (Valied) return _instance.SpVoice(soundId, loop);
            return -1;
        }

        public void SpStop(bool ev = false)
        {
            m_spSource.Stop(ev);
        }

        /// <summary>
        /// 无法终止
        /// </summary>
        /// <param name="soundId">Sound identifier.</param>
        /// <param name="loop">Loop.</param>
        public int SpVoice(string soundId, int loop = 1)
        {
            // SpVoice ignores IsCloseAllSound and the single lock.
            AudioClip clip = Resources.Load<AudioClip>(SoundPath(soundId));
            if (clip != null)
            {
                // The new clip cuts off any sp sound still playing without EV_VoiceFinish.
                // AudioSource.loop is never set for this source, so repeats come only from the
                // count in _SourceNode.Update, where 0 or less never reaches zero and the clip
                // restarts each time it ends.
                m_spSource.source.clip = clip;
                m_spSource.loop = loop;
                // Ids come from one static counter starting at 1001, shared by sp and effect
                // plays, which keeps them apart from the -1 failure value.
                m_spSource.uuid = sourceUUID++;
                m_spSource.source.Play();
                m_spSource.work = true;
                return m_spSource.uuid;
            }
            Debug.Log("PlaySpVoice 加载Sound音效文件失败，请检查是否正确的配置了音效文件---->soundId:" + soundId);

            return -1;

        }

        /// <summary>
        /// A one-shot request read by LoadAndPlaySoundRandom; LoadAndPlay, StopAllVoice and closing
        /// all sound clear it.
        /// </summary>
        private bool _willSingle;
        //音效播放,
        public int LoadAndPlay(string soundId, int loop = 1, bool single = false)
        {
            if ( m_isCloseAllSound)
                return -1;
            //成功返回唯一id, 倒怪界面返回-1
            if (m_single && !single)
            {
                return -1;
            }
            
            _willSingle = false;
            AudioClip clip = Resources.Load<AudioClip>(SoundPath(soundId));
            if (clip != null)
            {
                return PlayVoice(clip, loop, single);
            }

            Debug.Log("加载Sound音效文件失败，请检查是否正确的配置了音效文件---->soundId:" + soundId);
            return -1;
        }
        /// <summary>
        /// 设置 将要播放单次 不能被打断
        /// </summary>
        /// <param Node="b"></param>
        public void SetWillSingle(bool b)
        {
            _willSingle = b;
        }

        public void LoadAndPlaySoundRandom( params string[] soundIdArr)
        {
            if (m_isCloseAllSound)
                return;
            if (m_single)
                return ;
            // Random.Range with int arguments excludes the upper bound, so any index of soundIdArr
            // can be chosen.
            string soundId = soundIdArr[Random.Range(0, soundIdArr.Length)];
            if (!string.IsNullOrEmpty(soundId))
            {
              LoadAndPlay(soundId, 1, _willSingle);
            }
            // LoadAndPlay already clears _willSingle; this line also clears it when the chosen id
            // is null or empty.
            _willSingle = false;
        }


        //音效播放,
        public int PlayVoice(AudioClip clip, int loop = 1, bool single = false)
        {
            //成功返回唯一id, 倒怪界面返回-1
            if (m_isCloseAllSound)
                return -1;
            if (m_single && !single)
            {
                return -1;
            }
            if (clip == null)
            {
                return -1;
            }
            _SourceNode node = null;
            for (int i = 0; i < m_source.Count; i++)
            {
                // A single play stops every effect, each running one broadcasting EV_VoiceFinish;
                // otherwise only idle sources are taken. The first match is reused and a new
                // source is added only when all are busy, so the pool reaches the peak number of
                // overlapping effects and never shrinks.
                if (!m_source[i].source.isPlaying || single)
                {

                    if (node == null)
                    {
                        node = m_source[i];
                    }
                    m_source[i].Stop(true);
                    m_source[i].single = false;
                }
            }
            if (node == null)
            {
                if (single && m_source.Count > 0)
                {
                    node = m_source[0];
                    node.Stop(true);
                }
                else
                {
                    node = new _SourceNode();
                    node.source = gameObject.AddComponent<AudioSource>();
                    node.source.playOnAwake = false;
                    node.source.loop = false;
                    node.source.volume = m_voiceVolume;
                    node.single = false;
                    m_source.Add(node);
                }
            }

            node.source.Stop();
            node.source.clip = clip;
            // A negative loop uses the AudioSource's own looping; a positive one is counted by
            // _SourceNode.Update, so loop 2 plays the clip twice before finishing.
            node.source.loop = loop < 0;
            node.source.volume = m_voiceVolume;
            node.source.Play();
            node.work = true;
            node.loop = loop;
            node.uuid = sourceUUID++;
            node.single = single;
            // A non-single play only gets here when m_single is already false, so only single
            // plays set the lock.
            m_single = single;
            return node.uuid;

        }

        public void StopVoice(int id = -1, bool ev = false)
        {
            for (int i = 0; i < m_source.Count; i++)
            {
                // Id -1 stops every effect, like StopAllVoice but with the ev choice and without
                // clearing _willSingle.
                if (m_source[i].uuid == id || id==-1)//默认-1停止所有音效
                {
                    m_source[i].Stop(ev);
                    if (m_source[i].single)
                    {
                        m_single = false;
                        m_source[i].single = false;
                    }
                    
                }
            }
        }

}
