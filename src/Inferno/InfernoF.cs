/*
 * Static helpers for the Inferno rendering code. A load-time hook publishes two power-of-two float
 * arrays to every shader, and small wrappers switch or query shader keywords. A set of float
 * remaps moves values into and out of a band inset by half a step. A search collects components of
 * a type from every loaded scene, inactive objects included. The only lasting state is the two
 * global shader arrays written at startup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Inferno
{
    /// <summary>
    /// Static class that holds Inferno relitive static methods.
    /// </summary>
    public static class InfernoF
    {
        #region SHADERS
        /// <summary>
        /// Sets constant shader values.
        /// </summary>
        [RuntimeInitializeOnLoadMethodAttribute]
        static void SetShaderValues()
        {
            // These are nine powers of two from 1 to 256. The second array divides each by 256, so
            // it runs from 1/256 up to exactly 1; for example, 16 becomes 0.0625.
            float[] values = new float[] { 1f, 2, 4, 8, 16, 32, 64, 128, 256 };
            float[] floats = new float[values.Length];

            for (int i = 0; i < values.Length; i++)
            {
                floats[i] = values[i] / 256;
            }

            Shader.SetGlobalFloatArray("_bitValues", values);
            Shader.SetGlobalFloatArray("_bitValuesFloat", floats);
        }

        public static void SetKeyword(this Material m, string keyword, bool state)
        {
            if (state) m.EnableKeyword(keyword);
            else m.DisableKeyword(keyword);
        }

        public static void SetGlobalKeyword(string keyword, bool state)
        {
            if (state) Shader.EnableKeyword(keyword);
            else Shader.DisableKeyword(keyword);
        }

        public static bool GetKeyword(this Material material, string keyword)
        {
            return material.shaderKeywords.Contains(keyword);
        }

        public static string ByteToString(byte b)
        {
            // Produces base-2 text left-padded to eight digits, so 5 gives 00000101.
            return System.Convert.ToString(b, 2).PadLeft(8, '0');
        }

        #endregion

        #region REMAP
        /// <summary>
        /// Returns a value between low2 and high2 relitive to the position of value between low1 and high1
        /// </summary>
        public static float Remap(this float value, float low1, float low2, float high1, float high2)
        {
            // This is an unclamped linear map with the argument order low1, low2, high1, high2.
            // Remap(0.5, 0, 10, 1, 20) gives 10 + 0.5 * 10 / 1 = 15. Equal low1 and high1 divide
            // by zero.
            return low2 + (value - low1) * (high2 - low2) / (high1 - low1);
        }
        public static float StepRemap(this float value, float steps)
        {
            float stepOffset = StepOffset(steps);
            // Squeezes 0..1 into a band inset by half a step at each end. With 4 steps the offset
            // is 0.125, so 0 maps to 0.125 and 1 maps to 0.875.
            return Remap(value, 0, stepOffset, 1, 1 - stepOffset);
        }
        public static float UnStepRemap(this float value, float steps)
        {
            float stepOffset = StepOffset(steps);
            // Undoes StepRemap: with 4 steps, 0.125 goes back to 0 and 0.875 goes back to 1.
            return Remap(value, stepOffset, 0, 1 - stepOffset, 1);
        }
        public static float StepOffset(this float value)
        {
            // Returns half of one step's width, so 4 gives 0.125 and 0 gives infinity.
            return 1f / value * .5f;
        }
        public static float StepOffset(this int value)
        {
            return StepOffset((float)value);
        }
        /// <summary>
        /// Returns a linq int array staring at 0 ending at (x-1)
        /// </summary>
        public static int[] ChronologicalArray(int x) { return Enumerable.Range(0, x).ToArray(); }
        #endregion
        #region OBJECT FINDING
        public static List<T> FindObjectsOfTypeAll<T>()
        {
            List<T> results = new List<T>();
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                Scene s = SceneManager.GetSceneAt(i);
                if (s.isLoaded)
                {
                    var allGameObjects = s.GetRootGameObjects();
                    for (int j = 0; j < allGameObjects.Length; j++)
                    {
                        var go = allGameObjects[j];
                        // Passing true also collects components on disabled objects. Results from
                        // all loaded scenes are appended scene by scene, root by root, with no
                        // removal of duplicates.
                        results.AddRange(go.GetComponentsInChildren<T>(true));
                    }
                }
            }
            return results;
        }
        #endregion
    }
}
