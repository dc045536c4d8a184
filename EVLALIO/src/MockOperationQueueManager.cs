/*
 * Pairs a native operation queue with a dictionary keyed by each operation's native pointer, so
 * pointers the queue returns map back to their managed MockOperation objects.
 */
using System;
using System.Collections.Generic;

public class MockOperationQueueManager
{
    private unsafe CMockOperationQueueManager* manager;
    private Dictionary<IntPtr, MockOperation> store;

    public MockOperationQueueManager()
    {
        store = new Dictionary<IntPtr, MockOperation>();
        unsafe
        {
            manager = CppInterface.OpQueueManagerCreate();
        }
    }

    public unsafe void Enqueue(MockOperation operation)
    {
        CppInterface.OpQueueManagerEnqueue(manager, operation.Operation);
        var key = new IntPtr(operation.Operation);
        // Add throws if that pointer is already stored.
        store.Add(key, operation);
    }

    public unsafe MockOperation GetCurrent()
    {
        MockOperation result = null;
        var ptr = new IntPtr(CppInterface.OpQueueManagerGetCurrentOperation(manager));
        if (ptr == IntPtr.Zero)
        {
            return result;
        }
        result = store[ptr];
        // Removing the entry hands each operation out once; an unknown pointer throws at the
        // indexer above.
        store.Remove(ptr);
        return result;
    }
}
