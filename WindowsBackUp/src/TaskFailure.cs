/*
 * Holds the service result code and error code of a failed task. Both are set once by the internal
 * constructor and read back through Cause and Code.
 */
using WindowsBackUp.Models.Enums;

public sealed class TaskFailure
{
    private ServiceResultCode m_cause;
    private ErrorCode m_code;

    internal TaskFailure(ServiceResultCode cause, ErrorCode code)
    {
        SetCause(cause);
        SetCode(code);
    }

    public ServiceResultCode Cause()
    {
        return m_cause;
    }

    private void SetCause(ServiceResultCode cause)
    {
        m_cause = cause;
    }

    public ErrorCode Code()
    {
        return m_code;
    }

    private void SetCode(ErrorCode code)
    {
        m_code = code;
    }
}
