using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Object
	{
		public string name { get; set; }
		public static void Destroy(Object obj) { throw new System.NotImplementedException(); }
		public static void Destroy(Object obj, float t) { throw new System.NotImplementedException(); }
		public static void DestroyImmediate(Object obj) { throw new System.NotImplementedException(); }
		public static void DestroyObject(Object obj) { throw new System.NotImplementedException(); }
		public static void DontDestroyOnLoad(Object target) { throw new System.NotImplementedException(); }
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { throw new System.NotImplementedException(); }
		public static T Instantiate<T>(T original) { throw new System.NotImplementedException(); }
		public static T Instantiate<T>(T original, Transform parent) { throw new System.NotImplementedException(); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) { throw new System.NotImplementedException(); }
		public static T FindObjectOfType<T>() { throw new System.NotImplementedException(); }
		public static Object FindObjectOfType(Type type) { throw new System.NotImplementedException(); }
		public static T[] FindObjectsOfType<T>() { throw new System.NotImplementedException(); }
		public static implicit operator bool(Object exists) { throw new System.NotImplementedException(); }
	}
	public struct Vector2
	{
		public float x;
		public float y;
		public Vector2(float x, float y) { }
		public static Vector2 zero { get; set; }
		public float magnitude => (float)Math.Sqrt(x * x + y * y);
		public Vector2 normalized => this;
		public static Vector2 operator +(Vector2 a, Vector2 b) { throw new System.NotImplementedException(); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { throw new System.NotImplementedException(); }
		public static bool operator ==(Vector2 lhs, Vector2 rhs) { throw new System.NotImplementedException(); }
		public static bool operator !=(Vector2 lhs, Vector2 rhs) => !(lhs == rhs);
		public static implicit operator Vector3(Vector2 v) { throw new System.NotImplementedException(); }
		public static implicit operator Vector2(Vector3 v) { throw new System.NotImplementedException(); }
		public override bool Equals(object other) { throw new System.NotImplementedException(); }
	}
	public struct Vector3
	{
		public float z;
		public float y;
		public float x;
		public Vector3(float x, float y, float z) { }
		public Vector3(float x, float y) { }
		public static Vector3 zero { get; set; }
		public static Vector3 one { get; set; }
		public static Vector3 up { get; set; }
		public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
		public static float Distance(Vector3 a, Vector3 b) { throw new System.NotImplementedException(); }
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { throw new System.NotImplementedException(); }
		public static Vector3 Slerp(Vector3 a, Vector3 b, float t) { throw new System.NotImplementedException(); }
		public static Vector3 operator +(Vector3 a, Vector3 b) { throw new System.NotImplementedException(); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { throw new System.NotImplementedException(); }
		public static Vector3 operator *(Vector3 a, float d) { throw new System.NotImplementedException(); }
		public static Vector3 operator /(Vector3 a, float d) { throw new System.NotImplementedException(); }
		public static bool operator ==(Vector3 lhs, Vector3 rhs) { throw new System.NotImplementedException(); }
		public static bool operator !=(Vector3 lhs, Vector3 rhs) => !(lhs == rhs);
	}
	public struct Quaternion
	{
		public static Quaternion identity { get; set; }
		public Vector3 eulerAngles { get; set; }
		public static Quaternion Euler(float x, float y, float z) { throw new System.NotImplementedException(); }
		public static Quaternion AngleAxis(float angle, Vector3 axis) { throw new System.NotImplementedException(); }
	}
	public struct Color
	{
		public float a;
		public Color(float r, float g, float b, float a) { }
		public static Color white { get; set; }
		public static Color red { get; set; }
		public static Color clear { get; set; }
	}
	public struct Rect
	{
		public float width { get; set; }
		public float height { get; set; }
		public Vector2 size { get; set; }
		public Vector2 position { get; set; }
		public bool Contains(Vector2 point) { throw new System.NotImplementedException(); }
	}
	public struct Ray
	{
	}
	public struct RaycastHit
	{
		public Transform transform { get; set; }
	}
	public partial class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { throw new System.NotImplementedException(); }
	}
	public struct LayerMask
	{
		public static int NameToLayer(string layerName) { throw new System.NotImplementedException(); }
	}
	public struct Mathf
	{
		public const float PI = (float)System.Math.PI;
		public static float Abs(float f) { throw new System.NotImplementedException(); }
		public static float Min(float a, float b) { throw new System.NotImplementedException(); }
		public static float Clamp(float value, float min, float max) { throw new System.NotImplementedException(); }
		public static int Clamp(int value, int min, int max) { throw new System.NotImplementedException(); }
		public static float Lerp(float a, float b, float t) { throw new System.NotImplementedException(); }
		public static float Sin(float f) { throw new System.NotImplementedException(); }
		public static float Cos(float f) { throw new System.NotImplementedException(); }
		public static float Atan2(float y, float x) { throw new System.NotImplementedException(); }
		public static float Sqrt(float f) { throw new System.NotImplementedException(); }
		public static int CeilToInt(float f) { throw new System.NotImplementedException(); }
	}
	public partial class Time
	{
		public static float deltaTime { get; set; }
		public static float timeScale { get; set; }
		public static float realtimeSinceStartup { get; set; }
	}
	public interface ILogger
	{
		bool logEnabled { get; set; }
	}
	public partial class Debug
	{
		public static ILogger unityLogger { get; set; }
	}
	public partial class Application
	{
		public static string persistentDataPath { get; set; }
		public static string streamingAssetsPath { get; set; }
		public static bool runInBackground { get; set; }
		public static int targetFrameRate { get; set; }
		public static string version { get; set; }
		public static SystemLanguage systemLanguage { get; set; }
		public static void Quit() { throw new System.NotImplementedException(); }
	}
	public enum KeyCode
	{
		Escape,
	}
	public enum TouchPhase
	{
		Began,
		Ended,
	}
	public struct Touch
	{
		public int fingerId { get; set; }
		public TouchPhase phase { get; set; }
	}
	public partial class Component : UnityEngine.Object
	{
		public GameObject gameObject { get; set; }
		public Transform transform { get; set; }
		public T GetComponent<T>() { throw new System.NotImplementedException(); }
		public Component GetComponent(Type type) { throw new System.NotImplementedException(); }
		public T GetComponentInChildren<T>() { throw new System.NotImplementedException(); }
		public T GetComponentInChildren<T>(bool includeInactive) { throw new System.NotImplementedException(); }
		public T[] GetComponentsInChildren<T>() { throw new System.NotImplementedException(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { throw new System.NotImplementedException(); }
		public T[] GetComponentsInParent<T>(bool includeInactive) { throw new System.NotImplementedException(); }
	}
	public partial class Input
	{
		public static Vector3 mousePosition { get; set; }
		public static bool multiTouchEnabled { get; set; }
		public static int touchCount { get; set; }
		public static Touch[] touches { get; set; }
	}
	public partial class Screen
	{
		public static int width { get; set; }
		public static int height { get; set; }
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; }
		public static bool autorotateToLandscapeRight { get; set; }
	}
	public enum TextureFormat
	{
		ATC_RGBA8,
		DXT5,
		PVRTC_RGBA4,
	}
	public partial class SystemInfo
	{
		public static string operatingSystem { get; set; }
		public static bool supportsGyroscope { get; set; }
		public static bool SupportsTextureFormat(TextureFormat format) { throw new System.NotImplementedException(); }
	}
	public partial class PlayerPrefs
	{
		public static int GetInt(string key) { throw new System.NotImplementedException(); }
		public static int GetInt(string key, int defaultValue) { throw new System.NotImplementedException(); }
		public static void SetInt(string key, int value) { throw new System.NotImplementedException(); }
		public static bool HasKey(string key) { throw new System.NotImplementedException(); }
		public static void DeleteKey(string key) { throw new System.NotImplementedException(); }
	}
	public partial class Coroutine : UnityEngine.YieldInstruction
	{
	}
	public partial class WaitForSeconds : UnityEngine.YieldInstruction
	{
		public WaitForSeconds(float seconds) { }
	}
	public partial class WaitUntil : UnityEngine.CustomYieldInstruction
	{
		public WaitUntil(Func<bool> predicate) { }
	}
	public partial class ResourceRequest : UnityEngine.AsyncOperation
	{
	}
	public partial class AssetBundleRequest : UnityEngine.AsyncOperation
	{
	}
	public partial class Resources
	{
		public static T Load<T>(string path) { throw new System.NotImplementedException(); }
		public static ResourceRequest LoadAsync<T>(string path) { throw new System.NotImplementedException(); }
		public static AsyncOperation UnloadUnusedAssets() { throw new System.NotImplementedException(); }
	}
	public partial class JsonUtility
	{
		public static string ToJson(object obj, bool prettyPrint) { throw new System.NotImplementedException(); }
		public static T FromJson<T>(string json) { throw new System.NotImplementedException(); }
		public static void FromJsonOverwrite(string json, object objectToOverwrite) { throw new System.NotImplementedException(); }
	}
	public partial class Random
	{
		public static void InitState(int seed) { throw new System.NotImplementedException(); }
		public static float Range(float minInclusive, float maxInclusive) { throw new System.NotImplementedException(); }
		public static int Range(int minInclusive, int maxExclusive) { throw new System.NotImplementedException(); }
	}
	public partial class TextAsset : UnityEngine.Object
	{
		public string text { get; set; }
	}
	public partial class Texture : UnityEngine.Object
	{
	}
	public partial class Sprite : UnityEngine.Object
	{
	}
	public partial class Material : UnityEngine.Object
	{
		public Shader shader { get; set; }
		public Texture mainTexture { get; set; }
		public void SetFloat(string name, float value) { throw new System.NotImplementedException(); }
	}
	public partial class Renderer : UnityEngine.Component
	{
		public Material material { get; set; }
		public bool receiveShadows { get; set; }
		public UnityEngine.Rendering.ShadowCastingMode shadowCastingMode { get; set; }
	}
	public partial class SkinnedMeshRenderer : UnityEngine.Renderer
	{
	}
	public partial class Camera : UnityEngine.Behaviour
	{
		public int cullingMask { get; set; }
		public Ray ScreenPointToRay(Vector3 pos) { throw new System.NotImplementedException(); }
		public Vector3 ScreenToWorldPoint(Vector3 position) { throw new System.NotImplementedException(); }
		public Vector3 ScreenToViewportPoint(Vector3 position) { throw new System.NotImplementedException(); }
	}
	public partial class Behaviour : UnityEngine.Component
	{
		public bool enabled { get; set; }
	}
	public partial class Light : UnityEngine.Behaviour
	{
	}
	public partial class FlareLayer : UnityEngine.Behaviour
	{
	}
	public partial class GUILayer : UnityEngine.Behaviour
	{
	}
	public partial class AudioSource : UnityEngine.Behaviour
	{
	}
	public partial class AudioListener : UnityEngine.Behaviour
	{
	}
	public enum RenderMode
	{
		ScreenSpaceOverlay,
	}
	public partial class Canvas : UnityEngine.Behaviour
	{
		public RenderMode renderMode { get; set; }
		public Camera worldCamera { get; set; }
		public int sortingOrder { get; set; }
		public int sortingLayerID { get; set; }
		public bool overrideSorting { get; set; }
	}
	public partial class CanvasGroup : UnityEngine.Behaviour
	{
		public float alpha { get; set; }
	}
	public enum AnimatorUpdateMode
	{
		UnscaledTime,
	}
	public struct AnimatorStateInfo
	{
		public bool IsName(string name) { throw new System.NotImplementedException(); }
		public int shortNameHash { get; set; }
		public float normalizedTime { get; set; }
	}
	public partial class RuntimeAnimatorController : UnityEngine.Object
	{
		public AnimationClip[] animationClips { get; set; }
	}
	public partial class AnimationClip : UnityEngine.Object
	{
		public float length { get; set; }
	}
	public partial class Animator : UnityEngine.Behaviour
	{
		public float speed { get; set; }
		public AnimatorUpdateMode updateMode { get; set; }
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public void Play(string stateName) { throw new System.NotImplementedException(); }
		public void Play(string stateName, int layer, float normalizedTime) { throw new System.NotImplementedException(); }
		public void Play(int stateNameHash, int layer, float normalizedTime) { throw new System.NotImplementedException(); }
		public void SetBool(int id, bool value) { throw new System.NotImplementedException(); }
		public void SetFloat(string name, float value) { throw new System.NotImplementedException(); }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { throw new System.NotImplementedException(); }
		public void SetLayerWeight(int layerIndex, float weight) { throw new System.NotImplementedException(); }
		public static int StringToHash(string name) { throw new System.NotImplementedException(); }
	}
	public partial class MonoBehaviour : UnityEngine.Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { throw new System.NotImplementedException(); }
		public void StopCoroutine(IEnumerator routine) { throw new System.NotImplementedException(); }
		public void StopCoroutine(Coroutine routine) { throw new System.NotImplementedException(); }
		public void StopAllCoroutines() { throw new System.NotImplementedException(); }
	}
	public enum ParticleSystemStopBehavior
	{
		StopEmittingAndClear,
	}
	public partial class ParticleSystem : UnityEngine.Component
	{
		public bool isPlaying { get; set; }
		public bool isStopped { get; set; }
		public bool isPaused { get; set; }
		public ParticleSystem.MainModule main { get; set; }
		public void Play() { throw new System.NotImplementedException(); }
		public void Play(bool withChildren) { throw new System.NotImplementedException(); }
		public void Stop() { throw new System.NotImplementedException(); }
		public void Stop(bool withChildren) { throw new System.NotImplementedException(); }
		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) { throw new System.NotImplementedException(); }
		public void Pause(bool withChildren) { throw new System.NotImplementedException(); }
		public bool IsAlive() { throw new System.NotImplementedException(); }
		public bool IsAlive(bool withChildren) { throw new System.NotImplementedException(); }
		public struct MainModule
		{
			public ParticleSystem.MinMaxGradient startColor { get; set; }
		}
	}
	public partial class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }
		public void Call(string methodName, params object[] args) { throw new System.NotImplementedException(); }
		public ReturnType Call<ReturnType>(string methodName, params object[] args) { throw new System.NotImplementedException(); }
		public void Dispose() { }
	}
	public partial class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
		public FieldType GetStatic<FieldType>(string fieldName) { throw new System.NotImplementedException(); }
	}
	public partial class SerializeField : System.Attribute
	{
		public SerializeField() { }
	}
	public partial class HeaderAttribute : UnityEngine.PropertyAttribute
	{
		public HeaderAttribute(string header) { }
	}
	public partial class GameObject : UnityEngine.Object
	{
		public GameObject() { }
		public GameObject(string name) { }
		public Transform transform { get; set; }
		public bool activeSelf { get; set; }
		public bool activeInHierarchy { get; set; }
		public string tag { get; set; }
		public GameObject gameObject { get; set; }
		public void SetActive(bool value) { throw new System.NotImplementedException(); }
		public T GetComponent<T>() { throw new System.NotImplementedException(); }
		public T GetComponentInChildren<T>() { throw new System.NotImplementedException(); }
		public T[] GetComponentsInChildren<T>() { throw new System.NotImplementedException(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { throw new System.NotImplementedException(); }
		public T AddComponent<T>() { throw new System.NotImplementedException(); }
		public static GameObject Find(string name) { throw new System.NotImplementedException(); }
		public static GameObject FindGameObjectWithTag(string tag) { throw new System.NotImplementedException(); }
		public static GameObject FindWithTag(string tag) { throw new System.NotImplementedException(); }
	}
	public partial class Transform : UnityEngine.Component
	{
		public Vector3 position { get; set; }
		public Vector3 localPosition { get; set; }
		public Vector3 localEulerAngles { get; set; }
		public Quaternion rotation { get; set; }
		public Quaternion localRotation { get; set; }
		public Vector3 localScale { get; set; }
		public Vector3 lossyScale { get; set; }
		public Transform parent { get; set; }
		public int childCount { get; set; }
		public void SetParent(Transform parent) { throw new System.NotImplementedException(); }
		public void SetParent(Transform parent, bool worldPositionStays) { throw new System.NotImplementedException(); }
		public Transform Find(string n) { throw new System.NotImplementedException(); }
		public Transform GetChild(int index) { throw new System.NotImplementedException(); }
		public void SetAsFirstSibling() { throw new System.NotImplementedException(); }
		public void SetAsLastSibling() { throw new System.NotImplementedException(); }
		public IEnumerator GetEnumerator() { throw new System.NotImplementedException(); }
	}
	public partial class RectTransform : UnityEngine.Transform
	{
		public Rect rect { get; set; }
		public Vector2 sizeDelta { get; set; }
	}
}
