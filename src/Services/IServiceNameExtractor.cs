namespace AIAgentServer.Services;

/// <summary>
/// 스택 트레이스와 파일 경로에서 서비스명을 추출하는 서비스 인터페이스
/// </summary>
public interface IServiceNameExtractor
{
    /// <summary>
    /// 스택 트레이스와 파일 경로를 기반으로 서비스명 추출
    /// </summary>
    /// <param name="stackTrace">예외 스택 트레이스</param>
    /// <param name="filePath">파일 경로 (선택적)</param>
    /// <returns>추출된 서비스명 (예: "user-service", "payment-service")</returns>
    string ExtractServiceName(string stackTrace, string? filePath = null);
    
    /// <summary>
    /// 서비스명으로부터 도메인 컨텍스트 추출
    /// </summary>
    /// <param name="serviceName">서비스명</param>
    /// <returns>도메인 컨텍스트 (예: "user", "payment")</returns>
    string GetDomainContext(string serviceName);
}
