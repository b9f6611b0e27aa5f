namespace Civilization.Launch.Delegate
{
    /// <summary> 贴图加载完毕的回调方法 </summary>
    /// <param name="oAsset"> 贴图资产 </param>
    /// <param name="strFileName"> 资源路径 </param>
    /// <param name="varStore"> 额外构建参数 </param>
    public delegate void AssetCallback(UnityEngine.Object oAsset, string strFileName, Civilization.Core.Var.VarStore varStore);

    /// <summary> 模型加载完毕的回调方法 </summary>
    /// <param name="oModel"> 模型资产 </param>
    /// <param name="varStore"> 额外构建参数 </param>
    public delegate void ModelCallBack(UnityEngine.GameObject oModel, Civilization.Core.Var.VarStore varStore);
}
