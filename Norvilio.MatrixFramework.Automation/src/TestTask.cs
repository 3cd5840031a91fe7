/*
 * A minimal account task with the Test operation type and its own display name, defining no
 * execution step.
 */
using Norvilio.MatrixFramework.Tasks;

namespace Norvilio.MatrixFramework.Automation;

class TestTask : MatrixAccountTask
{
    public TestTask(MatrixAccount account) : base(account)
    {
    }

    public override MatrixOperationType OperationType => MatrixOperationType.Test;

    public override string Name => "测试";
}
