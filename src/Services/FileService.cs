
/*
 * Saves uploaded files into a target folder whose existing files are deleted first. A single file
 * goes under the web root's download/attachment folder, and a list goes under the content root.
 * Both methods pass the caller's sub directory through ResolveUnderBase, which rejects any path
 * that resolves outside its base before anything is deleted or written.
 */
namespace AIAgentServer.Services
{
    public class FileService : IFileService
    {
        #region field
        private readonly ILogger<FileService> _logger;

        private readonly IWebHostEnvironment _webHostEnvironment;
        private readonly IHttpContextAccessor _httpContextAccessor;
        #endregion

        #region 생성자
        public FileService(ILogger<FileService> logger
                          , IWebHostEnvironment webHostEnvironment
                          , IHttpContextAccessor httpContextAccessor)
        {
            _logger = logger;
            _webHostEnvironment = webHostEnvironment;
            _httpContextAccessor = httpContextAccessor;
        }
        #endregion

        #region 파일 저장
        /// <summary>
        /// 내용 : 파일 저장
        /// <param> subDircory : 파일 저장 경로 </param>
        /// <param name="formFile"> 파일 값 저장 </param>
        /// </summary>
        public async Task<bool> SaveFileAsync(IFormFile formFile, string subDirectory)
        {
            try
            {
                subDirectory = subDirectory ?? string.Empty;

                // A null or empty subDirectory resolves to the attachment folder itself, whose
                // files are then cleared.
                var webRootPath = ResolveUnderBase(Path.Combine(_webHostEnvironment.WebRootPath, "download", "attachment"), subDirectory);

                // Only files directly in the target are deleted, and subfolders stay. The clearing
                // happens even when the upload is empty and false is returned.
                if (Directory.Exists(webRootPath) == true)
                {
                    var files = Directory.GetFiles(webRootPath);
                    foreach (var file in files) File.Delete(file);
                }

                Directory.CreateDirectory(webRootPath);

                if (formFile.Length <= 0)
                    return false;

                // Path.GetFileName keeps only the last segment of the client-supplied name.
                // FileMode.Create overwrites any file of that name.
                var filePath = Path.Combine(webRootPath, Path.GetFileName(formFile.FileName));

                using var stream = new FileStream(filePath, FileMode.Create);
                await formFile.CopyToAsync(stream);
            }
            catch (Exception ex)
            {
                // Because + binds tighter than ??, the stack trace is logged only when there is no
                // inner exception.
                _logger.LogError("SaveFileAsync Error : " + (ex.InnerException?.Message ?? ex.Message + "\r\n" + ex.StackTrace));
                throw;
            }
            return true;
        }

        /// <summary>
        /// 내용 : 파일 저장
        /// <param> subDircory : 파일 저장 경로 </param>
        /// <param name="formFiles"> 파일 값 저장 </param>
        /// </summary>
        public async Task<bool> SaveFileListAsync(List<IFormFile> formFiles, string subDirectory)
        {
            try
            {
                subDirectory = subDirectory ?? string.Empty;

                var target = ResolveUnderBase(_webHostEnvironment.ContentRootPath, subDirectory);
                // The content root itself holds the application's files, which the clean-up below
                // would delete, so the uploads need a folder of their own under it.
                if (Path.GetRelativePath(_webHostEnvironment.ContentRootPath, target) == ".")
                    throw new ArgumentException("Sub directory must name a folder under the base directory.", nameof(subDirectory));

                if (Directory.Exists(target) == true)
                {
                    var files = Directory.GetFiles(target);
                    foreach (var file in files) File.Delete(file);
                }
                Directory.CreateDirectory(target);

                foreach (var formFile in formFiles)
                {
                    // An empty file ends the loop with false, and files earlier in the list stay
                    // written. Two files with the same name leave only the later one.
                    if (formFile.Length <= 0)
                        return false;

                    var filePath = Path.Combine(target, Path.GetFileName(formFile.FileName));

                    using var stream = new FileStream(filePath, FileMode.Create);
                    await formFile.CopyToAsync(stream);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError("SaveFileListAsync Error : " + (ex.InnerException?.Message ?? ex.Message + "\r\n" + ex.StackTrace));
                throw;
            }
            return true;
        }

        private static string ResolveUnderBase(string basePath, string subDirectory)
        {
            // GetFullPath resolves ".." before the comparison. With base /app, "a/../b" becomes
            // /app/b (relative "b", accepted), while "../etc" becomes /etc (relative "../etc",
            // rejected).
            var baseFull = Path.GetFullPath(basePath);
            var target = Path.GetFullPath(Path.Combine(baseFull, subDirectory));
            var relative = Path.GetRelativePath(baseFull, target);

            // A rooted relative path means the two paths share no common root, such as another
            // drive. Since Path.Combine lets an absolute subDirectory replace the base, such a
            // path passes only if it lies inside the base.
            if (Path.IsPathRooted(relative)
                || relative == ".."
                || relative.StartsWith(".." + Path.DirectorySeparatorChar)
                || relative.StartsWith(".." + Path.AltDirectorySeparatorChar))
            {
                throw new ArgumentException("Sub directory must stay within the base directory.", nameof(subDirectory));
            }

            return target;
        }
        #endregion
    }
}
