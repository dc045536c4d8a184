/*
 * Two exception types that add nothing beyond Exception.
 */
using System;

public class ConnectionClosedException : Exception
{
}

public class AsyncOperationException : Exception
{
}
