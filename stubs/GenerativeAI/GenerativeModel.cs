// Replacement for the NuGet packages Mscc.GenerativeAI and Mscc.GenerativeAI.Web (not served here).
// It holds only the members AIAgentServer calls and hands each call on to the served Google.GenAI
// client, which sends it to the Gemini REST API at the configured endpoint.
using Google.GenAI;

namespace Mscc.GenerativeAI
{
    /// <summary>One answer, or one streamed chunk of an answer.</summary>
    public class GenerateContentResponse
    {
        public string? Text { get; init; }
    }

    /// <summary>A Gemini model reached through the generateContent and streamGenerateContent calls.</summary>
    public class GenerativeModel
    {
        private readonly Client _client;
        private readonly string _model;

        public GenerativeModel(Client client, string model)
        {
            _client = client;
            _model = model;
        }

        public async Task<GenerateContentResponse> GenerateContent(string prompt)
        {
            var response = await _client.Models.GenerateContentAsync(_model, prompt);
            return new GenerateContentResponse { Text = response.Text };
        }

        public async IAsyncEnumerable<GenerateContentResponse> GenerateContentStream(string prompt)
        {
            await foreach (var chunk in _client.Models.GenerateContentStreamAsync(_model, prompt))
            {
                yield return new GenerateContentResponse { Text = chunk.Text };
            }
        }
    }
}

namespace Mscc.GenerativeAI.Web
{
    public interface IGenerativeModelService
    {
        GenerativeModel CreateInstance();
    }

    /// <summary>Makes models for one endpoint, API key and model id.</summary>
    public class GenerativeModelService : IGenerativeModelService
    {
        private readonly Client _client;
        private readonly string _model;

        public GenerativeModelService(string endpoint, string apiKey, string model)
        {
            _client = new Client(apiKey: apiKey, httpOptions: new Google.GenAI.Types.HttpOptions { BaseUrl = endpoint });
            _model = model;
        }

        public GenerativeModel CreateInstance() => new GenerativeModel(_client, _model);
    }
}
