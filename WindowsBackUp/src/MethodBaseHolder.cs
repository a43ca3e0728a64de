using System;
using System.Reflection;

/// <summary>
/// 保存方法引用的值对象
/// </summary>
internal sealed class MethodBaseHolder : ValueWrapper
{
    /// 父类构造函数实现
    public MethodBaseHolder() : base()
    {
    }

    /**
     * 获取方法引用
     *
     * @return 方法引用
     */
    public MethodBase GetMethod()
    {
        return methodbase;
    }

    /**
     * 设置方法引用
     */
    public void SetMethod(MethodBase methodbase)
    {
        this.methodbase = methodbase;
    }

    /**
     * 返回函数指针
     */
    public IntPtr GetFunctionPointer()
    {
        // Throws if no method has been set.
        return this.GetMethod().MethodHandle.GetFunctionPointer();
    }

    /// 获取值
    public override object GetValue()
    {
        return this.GetMethod();
    }

    /// 设置值
    public override void SetValue(object obj)
    {
        // A non-MethodBase argument throws InvalidCastException. Null is stored as is.
        this.SetMethod((MethodBase)obj);
    }

    /// 复制自身
    public override ValueWrapper Combine(ValueWrapper o)
    {
        // The runtime type is copied before the kind check, so a failed combine has already
        // changed it.
        this.SetRuntimeType(o.GetRuntimeType());
        // Only a holder reporting kind 21 can be combined. Any other kind throws.
        if (o.GetKind() == 21)
        {
            MethodBaseHolder obj = (MethodBaseHolder)o;
            this.SetMethod(obj.GetMethod());
        }
        else
        {
            throw new System.ArgumentOutOfRangeException();
        }
        return this;
    }

    /// 复制同时建立新实例
    public override ValueWrapper Clone()
    {
        MethodBaseHolder temp = new MethodBaseHolder();
        // The clone shares the same MethodBase reference. Only the holder itself is new.
        temp.SetMethod(this.methodbase);
        temp.SetRuntimeType(this.GetRuntimeType());
        return temp;
    }

    private MethodBase methodbase;
}
