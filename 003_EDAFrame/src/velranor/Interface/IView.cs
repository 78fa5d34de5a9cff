namespace velranor.Interface
{
    /// <summary>
    /// 界面的回调
    /// </summary>
    public interface IView
    {
        /// <summary>
        /// 注册监听
        /// </summary>
        void RegisterListen();
        /// <summary>
        /// 移除监听
        /// </summary>
        void RemoveListen();
        /// <summary>
        /// 打开界面
        /// </summary>
        void OpenView();
        /// <summary>
        /// 关闭界面
        /// </summary>
        void CloseView();

        /// <summary>
        /// Applies the interface language to the view's controls.
        /// </summary>
        void SetLang();

    }
}
