/*
 * Contract for saving uploaded files, singly or as a list, under a subdirectory, reporting success
 * as a bool.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Hosting;

namespace AIAgentServer.Services;

public interface IFileService
{
    Task<bool> SaveFileAsync(IFormFile formFile, string subDirectory);
    Task<bool> SaveFileListAsync(List<IFormFile> formFiles, string subDirectory);
}
