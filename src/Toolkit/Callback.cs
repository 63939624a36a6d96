/*
 * Delegate type for the callbacks in this code: any arguments, no result.
 */
namespace Toolkit
{
    public delegate void Callback(params object[] paras);
}
