using System;
using ShaderEffects.GlObjects;
using Silk.NET.OpenGL;

namespace AlbeDor.ShaderEffects.Decorators.Attached
{
    /// <summary>
    /// The uniforms the player attaches to every shader on each frame, when the shader declares them:
    /// <c>uniform vec3 iResolution</c> (width, height, 1), <c>uniform float iTime</c> (seconds),
    /// <c>uniform float iDuration</c> and <c>uniform float iEffectTime</c> (the effect's length and the
    /// time within it, seconds), <c>uniform vec4 iData</c> (year, month, day, second of the day).
    /// </summary>
    public static class AttachedUniforms
    {
        public const string Resolution = "iResolution";
        public const string Time = "iTime";
        public const string Duration = "iDuration";
        public const string EffectTime = "iEffectTime";
        public const string Data = "iData";

        public static void Apply(GL gl, GlProgram program, int width, int height, float time, float duration, float effectTime, DateTime now)
        {
            var location = program.GetUniformLocation(gl, Resolution);
            if (location >= 0)
                gl.Uniform3(location, width, height, 1f);
            location = program.GetUniformLocation(gl, Time);
            if (location >= 0)
                gl.Uniform1(location, time);
            location = program.GetUniformLocation(gl, Duration);
            if (location >= 0)
                gl.Uniform1(location, duration);
            location = program.GetUniformLocation(gl, EffectTime);
            if (location >= 0)
                gl.Uniform1(location, effectTime);
            location = program.GetUniformLocation(gl, Data);
            if (location >= 0)
                gl.Uniform4(location, now.Year, now.Month, now.Day, (float)now.TimeOfDay.TotalSeconds);
        }
    }
}
