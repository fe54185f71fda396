using System;
using System.Collections.Generic;

namespace AIAgentServer.Helpers
{
    /// <summary>
    /// 프로젝트/메트릭 별 EWMA 탐지기.
    /// </summary>
    public class MultiMetricEwmaDetector
    {
        public float Alpha { get; }
        public float K { get; }
        public int MinConsecutive { get; }

        /// <summary>
        /// 메트릭별 최소 임계치 (이 값보다 낮으면 이상치로 처리하지 않음)
        /// </summary>
        private readonly Dictionary<string, float> _metricMinThresholds;

        // 내부 상태 저장: [프로젝트 키]:[메트릭]:[상태]
        private readonly Dictionary<string, Dictionary<string, State>> _states
            = new Dictionary<string, Dictionary<string, State>>();

        /// <summary>
        /// Defaults: alpha 0.2, band of mean + 3 sd, two consecutive hits before flagging. A
        /// supplied threshold map replaces the defaults rather than merging with them.
        /// </summary>
        public MultiMetricEwmaDetector(
            float alpha = 0.2f,
            float k = 3.0f,
            int minConsecutive = 2,
            Dictionary<string, float> metricMinThresholds = null)
        {
            Alpha = alpha;
            K = k;
            MinConsecutive = minConsecutive;

            // 기본 임계치 설정 (CPU는 50%, RT는 500ms 미만이면 무조건 정상)
            _metricMinThresholds = metricMinThresholds ?? new Dictionary<string, float>
            {
                { "CPU", 50.0f },
                { "RT", 500.0f }
            };
        }

        /// <summary>
        /// Returns true only after MinConsecutive successive values exceed the mean + K*sd of the
        /// values before them. Not
        /// thread-safe: the state dictionaries are plain Dictionary.
        /// </summary>
        public bool Check(string projectKey, string metricName, float value,
                          out float mean, out float std, out int consecutive)
        {
            if (!_states.ContainsKey(projectKey))
            {
                _states[projectKey] = new Dictionary<string, State>();
            }

            if (!_states[projectKey].ContainsKey(metricName))
            {
                _states[projectKey][metricName] = new State();
            }

            var state = _states[projectKey][metricName];

            // 첫 값
            if (!state.Initialized)
            {
                // The first sample seeds the mean with zero variance and is never reported as an
                // anomaly.
                state.Mean = value;
                state.Var = 0f;
                state.Initialized = true;
                mean = state.Mean;
                std = 0f;
                state.ConsecutiveAnomalyCount = 0;
                consecutive = 0;
                return false;
            }

            // EWMA 업데이트
            float oldMean = state.Mean;
            // The value is tested against the mean and spread from before it, since a spread
            // that already holds the value's own deviation can never be exceeded by it.
            float oldSd = (float)Math.Sqrt(state.Var);
            // Example: alpha 0.2, mean 100, value 200 gives 0.2*200 + 0.8*100 = 120.
            state.Mean = (Alpha * value) + ((1 - Alpha) * oldMean);

            // The deviation is measured from the updated mean, so with 200 the diff is 80, not
            // 100.
            float diff = value - state.Mean;
            // Variance example from zero: 0.2*80*80 = 1280, sd about 35.8, against which the next
            // value is tested.
            state.Var = (Alpha * diff * diff) + ((1 - Alpha) * state.Var);

            float sd = (float)Math.Sqrt(state.Var);
            mean = state.Mean;
            std = sd;

            float upper = oldMean + (K * oldSd);

            // 임계치 체크: 값이 설정된 임계치보다 낮으면 정상으로 처리
            if (_metricMinThresholds.TryGetValue(metricName, out float minThreshold) && value < minThreshold)
            {
                state.ConsecutiveAnomalyCount = 0;
                consecutive = 0;
                return false;
            }

            // 이상치 판단
            bool isCurrentAnomaly = (value > upper);

            if (isCurrentAnomaly)
            {
                state.ConsecutiveAnomalyCount++;
            }
            else
            {
                state.ConsecutiveAnomalyCount = 0;
            }

            consecutive = state.ConsecutiveAnomalyCount;
            // With MinConsecutive 2, the second successive breach returns true, and so does every
            // later one while the streak lasts.
            return (state.ConsecutiveAnomalyCount >= MinConsecutive);
        }

        private class State
        {
            public float Mean;
            public float Var;
            public bool Initialized;
            public int ConsecutiveAnomalyCount;
        }
    }
}
