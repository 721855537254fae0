// Stand-in for Unity's AnimationCurve and Keyframe (math), written for this project's callers.
using System;

namespace UnityEngine
{
    /// <summary>
    /// This stub keeps only time, value and the two tangents; Unity's Keyframe also carries in and
    /// out weights and a weighted mode, so curves here are always unweighted.
    /// </summary>
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    public class AnimationCurve
    {
        Keyframe[] m_Keys;

        // The keys are kept sorted by time.
        public AnimationCurve(params Keyframe[] keys)
        {
            m_Keys = (Keyframe[])keys.Clone();
            Array.Sort(m_Keys, (p, q) => p.time.CompareTo(q.time));
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0));
        }

        // Cubic Hermite between the two keys around time, using their out/in tangents; clamped outside the keys.
        public float Evaluate(float time)
        {
            if (m_Keys.Length == 0)
                return 0;
            if (time <= m_Keys[0].time)
                return m_Keys[0].value;
            int i = 1;
            while (i < m_Keys.Length && m_Keys[i].time <= time)
                i++;
            if (i == m_Keys.Length)
                return m_Keys[i - 1].value;
            Keyframe k0 = m_Keys[i - 1], k1 = m_Keys[i];
            float dt = k1.time - k0.time;
            float s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2 * s3 - 3 * s2 + 1) * k0.value + (s3 - 2 * s2 + s) * k0.outTangent * dt
                + (-2 * s3 + 3 * s2) * k1.value + (s3 - s2) * k1.inTangent * dt;
        }
    }
}
