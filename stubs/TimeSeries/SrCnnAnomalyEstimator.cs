// Replacement for the NuGet package Microsoft.ML.TimeSeries (not served here): only the SR-CNN
// anomaly detection call that AIAgentServer makes. The score is computed for real by the spectral
// residual method over the whole input column; Microsoft.ML itself is the served package.
using System.Numerics;
using Microsoft.ML.Data;
using Microsoft.ML.Transforms.TimeSeries;

namespace Microsoft.ML
{
    public static class TimeSeriesCatalog
    {
        public static SrCnnAnomalyEstimator DetectAnomalyBySrCnn(this TransformsCatalog catalog,
            string outputColumnName, string inputColumnName, int windowSize = 64, int backAddWindowSize = 5,
            int lookaheadWindowSize = 5, int averagingWindowSize = 3, int judgementWindowSize = 21, double threshold = 0.3)
            => new SrCnnAnomalyEstimator(outputColumnName, inputColumnName, windowSize, backAddWindowSize,
                lookaheadWindowSize, averagingWindowSize, judgementWindowSize, threshold);
    }
}

namespace Microsoft.ML.Transforms.TimeSeries
{
    public class SrCnnAnomalyEstimator
    {
        private readonly SrCnnAnomalyDetector _detector;

        internal SrCnnAnomalyEstimator(string outputColumnName, string inputColumnName, int windowSize, int backAddWindowSize,
            int lookaheadWindowSize, int averagingWindowSize, int judgementWindowSize, double threshold)
        {
            _detector = new SrCnnAnomalyDetector(outputColumnName, inputColumnName, windowSize, backAddWindowSize,
                lookaheadWindowSize, averagingWindowSize, judgementWindowSize, threshold);
        }

        /// <summary>The method has nothing to learn: the fitted model scores each series it is given.</summary>
        public SrCnnAnomalyDetector Fit(IDataView input) => _detector;
    }

    /// <summary>
    /// Adds a 3-value column to each row: anomaly flag (1 or 0), spectral residual score, saliency.
    /// </summary>
    public class SrCnnAnomalyDetector
    {
        private readonly string _output, _input;
        private readonly int _windowSize, _backAdd, _lookahead, _averaging, _judgement;
        private readonly double _threshold;

        internal SrCnnAnomalyDetector(string output, string input, int windowSize, int backAdd, int lookahead,
            int averaging, int judgement, double threshold)
        {
            (_output, _input, _windowSize, _backAdd, _lookahead, _averaging, _judgement, _threshold) =
                (output, input, windowSize, backAdd, lookahead, averaging, judgement, threshold);
        }

        public IDataView Transform(IDataView input)
        {
            var values = input.GetColumn<float>(_input).Select(v => (double)v).ToArray();
            var rows = new List<Row>(values.Length);
            // The series is scored in windows of windowSize points; each point gets the score it has
            // in the last window that holds it.
            for (int start = 0; start < values.Length; start += _windowSize)
            {
                var from = Math.Max(0, Math.Min(start, values.Length - _windowSize));
                var window = values[from..Math.Min(values.Length, from + _windowSize)];
                var scores = Score(window);
                for (int i = start; i < from + window.Length; i++)
                {
                    var (score, saliency) = scores[i - from];
                    rows.Add(new Row { Value = (float)values[i], Prediction = [score > _threshold ? 1 : 0, score, saliency] });
                }
            }

            var schema = SchemaDefinition.Create(typeof(Row));
            schema[nameof(Row.Value)].ColumnName = _input;
            schema[nameof(Row.Prediction)].ColumnName = _output;
            schema[nameof(Row.Prediction)].ColumnType = new VectorDataViewType(NumberDataViewType.Double, 3);
            return new MLContext().Data.LoadFromEnumerable(rows, schema);
        }

        /// <summary>Score and saliency of each point of the window.</summary>
        private List<(double score, double saliency)> Score(double[] window)
        {
            var n = window.Length;
            var result = new List<(double, double)>();
            if (n < 2)
            {
                result.AddRange(window.Select(_ => (0d, 0d)));
                return result;
            }

            // Extend the series past its end with the estimated next point, so the last real
            // points are not at the edge of the transform.
            var m = Math.Min(_lookahead, n - 1);
            double gradient = 0;
            for (int i = 1; i <= m; i++) gradient += (window[n - 1] - window[n - 1 - i]) / i;
            var next = window[n - m] + gradient;
            var series = window.Concat(Enumerable.Repeat(next, _backAdd)).ToArray();

            var spectrum = Fourier(series.Select(v => new Complex(v, 0)).ToArray(), false);
            var logAmplitude = spectrum.Select(c => c.Magnitude > 1e-8 ? Math.Log(c.Magnitude) : 0).ToArray();
            var q = Math.Max(1, _averaging);
            var residual = new Complex[spectrum.Length];
            for (int k = 0; k < spectrum.Length; k++)
            {
                if (spectrum[k].Magnitude <= 1e-8) continue;
                var from = Math.Max(0, k - q / 2);
                var to = Math.Min(spectrum.Length - 1, from + q - 1);
                var average = logAmplitude[from..(to + 1)].Average();
                residual[k] = spectrum[k] / spectrum[k].Magnitude * Math.Exp(logAmplitude[k] - average);
            }
            var saliency = Fourier(residual, true).Select(c => c.Magnitude).Take(n).ToArray();

            // A point's score compares its saliency with the mean saliency of the judgement window
            // before it.
            for (int i = 0; i < n; i++)
            {
                var previous = saliency[Math.Max(0, i - _judgement)..i];
                var mean = previous.Length > 0 ? previous.Average() : saliency[i];
                result.Add((mean > 1e-8 ? (saliency[i] - mean) / mean : 0, saliency[i]));
            }
            return result;
        }

        private static Complex[] Fourier(Complex[] x, bool inverse)
        {
            var n = x.Length;
            var sign = inverse ? 1 : -1;
            var result = new Complex[n];
            for (int k = 0; k < n; k++)
            {
                Complex sum = Complex.Zero;
                for (int t = 0; t < n; t++)
                    sum += x[t] * Complex.FromPolarCoordinates(1, sign * 2 * Math.PI * k * t / n);
                result[k] = inverse ? sum / n : sum;
            }
            return result;
        }

        private class Row
        {
            public float Value { get; set; }
            public double[] Prediction { get; set; } = [];
        }
    }
}
