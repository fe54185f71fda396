/*
 * Loads the APM project list once while the host starts and keeps it in the shared memory cache
 * under WhatapProjectInfoList for other code to read. StartAsync sets the configured URL on the
 * client before fetching with the configured token, and StopAsync only logs.
 */
using AIAgentServer.Helpers;
using AIAgentServer.Helpers.Integration;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;

namespace AIAgentServer.Services
{
    public class DataPreloadService : IHostedService
    {
        private readonly ILogger<DataPreloadService> _logger;
        private readonly IMemoryCache _memoryCache;
        private readonly IWhatapClient _whatapClient;
        private readonly IServiceScopeFactory serviceScopeFactory;
        private readonly IUserOption _userOption;
        private string _whatapToken;
        private string _whatapUrl;
        public DataPreloadService(ILogger<DataPreloadService> logger, IMemoryCache memoryCache, IWhatapClient whatapClient, IUserOption userOption, IConfiguration configuration, IServiceScopeFactory serviceScopeFactory)
        {
            _logger = logger;
            _memoryCache = memoryCache;
            _whatapClient = whatapClient;
            _userOption = userOption;
            this.serviceScopeFactory = serviceScopeFactory;
            _whatapToken = configuration.GetValue<string>("Whatap:Token");
            _whatapUrl = configuration.GetValue<string>("Whatap:Url");
        }

        public async Task StartAsync(CancellationToken cancellationToken)
        {
            _logger.LogInformation("Data Preload Service is starting.");
            using var scope = serviceScopeFactory.CreateScope();
            // The client's URL is set from configuration before the fetch below uses it.
            _whatapClient.WhatApUrl = _whatapUrl;

            // An exception from the fetch propagates out of StartAsync, and then nothing is
            // cached.
            ProjectList list = await _whatapClient.GetProjectInfo(_whatapToken);
            // Default entry options set no expiration, so the list stays until it is evicted or
            // replaced; it is not refreshed after startup.
            _memoryCache.Set("WhatapProjectInfoList", list, new MemoryCacheEntryOptions());

            _logger.LogInformation("Data Preload Service has finished loading data.");
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            _logger.LogInformation("Data Preload Service is stopping.");
            return Task.CompletedTask;
        }
    }
}
