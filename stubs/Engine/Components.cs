// Stand-in for UnityEngine's renderers, 2D physics, particles, audio and Animator: they hold the
// state that the scripts set and read; nothing is drawn or simulated.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class MeshRenderer : Renderer { }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public class Rigidbody2D : Component { }

    public class Collider2D : Behaviour
    {
        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    /// <summary>A box of size in local units around its object's position.</summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        public override Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                // Ignores rotation and the collider's offset, unlike Unity, whose bounds enclose
                // the rotated shape around its offset centre.
                return new Bounds(transform.position, new Vector3(Math.Abs(size.x * scale.x), Math.Abs(size.y * scale.y), 0));
            }
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        int sheetRow;
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public TextureSheetAnimationModule textureSheetAnimation { get { return new TextureSheetAnimationModule(this); } }

        /// <summary>A view on its particle system, as in Unity: setting a field sets the system.</summary>
        public struct TextureSheetAnimationModule
        {
            readonly ParticleSystem system;
            internal TextureSheetAnimationModule(ParticleSystem system) { this.system = system; }
            public int rowIndex { get { return system.sheetRow; } set { system.sheetRow = value; } }
        }
    }

    public class AudioListener : Behaviour { }

    public class AudioSource : Behaviour
    {
        public static readonly List<string> PlayedClips = new List<string>();
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            PlayedClips.Add(clip.name);
            Debug.Log("PlayClipAtPoint " + clip.name);
        }
    }

    public class AnimationClip : Object
    {
        public float length;
        public bool isLooping;
    }

    /// <summary>Its states (a clip each; the first plays on start) and its parameter names.</summary>
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
        public string[] parameterNames = new string[0];
    }

    public class AnimatorControllerParameter
    {
        public string name;
    }

    public struct AnimatorStateInfo
    {
        public bool loop;
        public float normalizedTime;
        public float length;
        public int fullPathHash;
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip;
    }

    public class Animator : Behaviour, ICloneHook
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1;
        AnimationClip state;
        float normalizedTime;
        Dictionary<string, float> floats = new Dictionary<string, float>();

        /// <summary>
        /// This hash is the stub's own, so its values do not match numbers taken from Unity's
        /// StringToHash.
        /// </summary>
        public static int StringToHash(string name) { return name.Aggregate(17, (h, c) => unchecked(h * 31 + c)); }

        void ICloneHook.OnCloned() { floats = new Dictionary<string, float>(floats); }

        AnimationClip Current
        {
            get { return state ?? runtimeAnimatorController?.animationClips.FirstOrDefault(); }
        }

        public AnimatorControllerParameter[] parameters
        {
            get { return (runtimeAnimatorController?.parameterNames ?? new string[0]).Select(n => new AnimatorControllerParameter { name = n }).ToArray(); }
        }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out var v) ? v : 0; }

        /// <summary>Goes to a state by name or hash; a state that the controller lacks is ignored.</summary>
        public void Play(string stateName, int layer = -1, float time = 0) { Play(StringToHash(stateName), layer, time); }
        public void Play(int stateNameHash, int layer = -1, float time = 0)
        {
            var clip = runtimeAnimatorController?.animationClips.FirstOrDefault(c => StringToHash(c.name) == stateNameHash || StringToHash("Base Layer." + c.name) == stateNameHash);
            if (clip == null) return;
            state = clip;
            normalizedTime = time;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var clip = Current;
            if (clip == null) return new AnimatorStateInfo();
            return new AnimatorStateInfo { loop = clip.isLooping, normalizedTime = normalizedTime, length = clip.length, fullPathHash = StringToHash("Base Layer." + clip.name) };
        }
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            var clip = Current;
            return clip == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { clip = clip } };
        }

        /// <summary>Time runs at speed, times the "Speed" parameter where the controller has one.</summary>
        internal override void Tick(float deltaTime)
        {
            var clip = Current;
            if (!enabled || clip == null || clip.length <= 0) return;
            // This stub scales every state by a Speed parameter whenever the controller has one;
            // in Unity a parameter only scales states set to use it as their speed multiplier.
            float rate = speed * (runtimeAnimatorController.parameterNames.Contains("Speed") ? GetFloat("Speed") : 1);
            normalizedTime += deltaTime * rate / clip.length;
        }
    }
}
