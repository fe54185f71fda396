/*
 * Serves versioned utility endpoints for sending an admin email with an optional uploaded
 * attachment and for answering a prompt, either through a model created by the generative model
 * service or through an Ollama server. Dependencies come through the constructor, and each
 * endpoint uses only the services it needs. The email endpoint validates its inputs and checks
 * that the attachment name resolves inside the web root's download/attachment folder. It then
 * saves the upload through the file service and passes the resolved path to the email service. The
 * Ollama endpoint selects the configured model, checks that the server is running and has models,
 * and gathers the streamed reply into one string.
 */
using Asp.Versioning;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Mscc.GenerativeAI;
using Mscc.GenerativeAI.Web;
using Swashbuckle.AspNetCore.Annotations;
using System.Text;
using OllamaSharp;
using OllamaSharp.Models;
using AIAgentServer.Services;
using AIAgentServer.Helpers;
using AIAgentServer.Helpers.Exceptions;

namespace AIAgentServer.Controllers;

[Route("api/v{version:apiVersion}/util")]
[ApiController]
[ApiVersion("1.0")]
public class UtilsController : ControllerBase
{
    private readonly ILogger<UtilsController> _logger;
    private readonly IFileService _fileService;
    private readonly IEmailService _emailService;
    private readonly IWebHostEnvironment _webHostEnvironment;
    private readonly IUserOption _uOptions;
    private readonly GeminiSettings _geminiSetting;
    private readonly OllamaApiClient _ollamaClient;
    private readonly string _chatModel;
    private readonly IGenerativeModelService _generativeModelService;
    public const string _proxyPath = @"C:\temp\logs\proxylogs";
    public UtilsController(IFileService fileService,
        IWebHostEnvironment webHostEnvironment,
        IConfiguration configuration, 
        IUserOption uOptions = null, 
        IOptions<GeminiSettings> geminiSetting = null, 
        ILogger<UtilsController> logger = null,
        OllamaApiClient ollamaClient = null,
        IGenerativeModelService generativeModelService = null,
        IEmailService emailService = null)
    {
        _fileService = fileService;
        _webHostEnvironment = webHostEnvironment;
        _uOptions = uOptions;
        _geminiSetting = geminiSetting.Value;
        _logger = logger;
        _ollamaClient = ollamaClient;
        // A missing Ollama:ChatModel key falls back to llama3.1:latest.
        _chatModel = configuration["Ollama:ChatModel"] ?? "llama3.1:latest";
        _generativeModelService = generativeModelService;
        _emailService = emailService;
    }

    [SwaggerOperation(Summary = "관리자 이메일 정보 보내기", Description = "관리자 이메일 정보 보내기")]
    [HttpPut("send-admin-email")]
    public async Task<IActionResult> SendAdminEmail(string to, string subject, string html,  IFormFile? formFile = null )
    {
        // All three values must be non-empty, and a null or empty one rejects the request before
        // any file is touched.
        if (string.IsNullOrEmpty(to) || string.IsNullOrEmpty(subject) || string.IsNullOrEmpty(html))
        {
            throw new BadRequestException("이메일 수신자/제목/내용/사용자명/패스워드를 입력한 후 다시 시도하시기 바랍니다.");
        }

        // Stays null when no file is sent, so the email goes out without an attachment.
        string? attachmentPath = null;
        if (formFile != null)
        {
            // The trailing separator is trimmed so the prefix check below can append exactly one.
            var attachmentDirectory = Path.TrimEndingDirectorySeparator(
                Path.GetFullPath(Path.Combine(_webHostEnvironment.WebRootPath, "download", "attachment")));
            // GetFullPath resolves ".." segments, so a name like ..\x.txt resolves to the download
            // folder rather than download\attachment.
            var candidatePath = Path.GetFullPath(Path.Combine(attachmentDirectory, formFile.FileName));
            // The candidate must lie strictly below the folder, compared case-insensitively. The
            // folder path itself fails because a separator must follow it.
            if (!candidatePath.StartsWith(attachmentDirectory + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                throw new BadRequestException("첨부 파일 이름이 올바르지 않습니다.");
            }

            // The upload is saved only after the name check passes.
            await _fileService.SaveFileAsync(formFile, string.Empty);
            attachmentPath = candidatePath;
        }

        await _emailService.SendAdminEmailAsync(to, subject, html, attachmentPath);
     
        // Success returns 204 with no body.
        return NoContent();
    }

    [SwaggerOperation(Summary = "AI Agent에게 질문하기", Description = "Semantic Kernel with Gemmini2.5")]
    [HttpGet("getanswer")]
    public async Task<IActionResult> GetAiAgentResult(string prompt)
    {
        // A new model instance is created per request, and the reply text is prefixed with
        // "Assistant > " before it is returned.
        GenerativeModel generativeModel = _generativeModelService.CreateInstance();
        var response =  await generativeModel.GenerateContent(prompt);
        return Ok("Assistant > " +  response.Text);
    }

    [SwaggerOperation(Summary = "AI Agent에게 질문하기", Description = "Microsoft.Extension.AI with llama3.1")]
    [HttpGet("getanswer1")]
    public async Task<IActionResult> GetAiAgentResult1(string message)
    {
        // The model is set on the injected client before every request.
        _ollamaClient.SelectedModel = _chatModel;
        // Both failure checks write to the console and throw BizException.
        if (!await _ollamaClient.IsRunningAsync())
        {
            Console.WriteLine("Ollama 현재 서비스 중인지 확인 하시기 바랍니다.");
            throw new BizException("Ollama 현재 서비스 중인지 확인 하시기 바랍니다.");
        }

        // This only checks that the list is non-empty, not that it contains the selected model.
        var models = await _ollamaClient.ListLocalModelsAsync();
        if (!models.Any())
        {
            Console.WriteLine("Your Ollama instance does not provide any models :([/]");
            throw new BizException("Your Ollama instance does not provide any models :([/]");
        }

        // An empty chat history
        var chat = new Chat(_ollamaClient);
        var responseBuilder = new StringBuilder();
        // Tokens are appended as they arrive, and the response is sent only after the stream ends.
        await foreach (var token in chat.SendAsync(message))
        {
            responseBuilder.Append(token);
        }

        Console.WriteLine("Assistant > " + responseBuilder.ToString());

        return Ok("Assistant > " + responseBuilder.ToString());
    }
}
