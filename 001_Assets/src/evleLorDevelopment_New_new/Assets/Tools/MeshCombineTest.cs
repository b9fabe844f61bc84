/*
 * Merges the meshes of every child that has a MeshFilter into one new GameObject, then writes that
 * mesh to an OBJ file chosen through the native Windows save dialog. A button click calls
 * CombineTest, which builds the combined object, stores it in combinedMeshObject, hides this
 * object and schedules ExportCombinedMesh two seconds later. The export reads the stored object
 * back, opens the dialog in C:\3DPrint, and writes vertices, UVs, normals and faces with the X
 * axis mirrored.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;



public class MeshCombineTest : MonoBehaviour
{
    public Button exportButton; // 导出按钮
    /// <summary>
    /// Written by CombineTest and read by ExportCombinedMesh; it stays null until a combine has
    /// run, and the export returns early in that case.
    /// </summary>
    private GameObject combinedMeshObject; // 合并后的模型对象

    // Windows对话框API的DLL导入
    [DllImport("Comdlg32.dll", SetLastError = true, CharSet = CharSet.Auto)]
    private static extern bool GetSaveFileName([In, Out] OpenFileName ofn);

    /// <summary>
    /// Used only as a fallback owner window when the process reports no main window handle.
    /// </summary>
    [DllImport("user32.dll")]
    private static extern IntPtr GetActiveWindow();

    /// <summary>
    /// Field order and types must match the native OPENFILENAME structure, because sequential
    /// layout passes them to the dialog by position.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    private class OpenFileName
    {
        public int structSize = 0;
        public IntPtr dlgOwner = IntPtr.Zero;
        public IntPtr instance = IntPtr.Zero;
        public string filter = null;
        public string customFilter = null;
        public int maxCustFilter = 0;
        public int filterIndex = 0;
        public string file = null;
        public int maxFile = 0;
        public string fileTitle = null;
        public int maxFileTitle = 0;
        public string initialDir = null;
        public string title = null;
        public int flags = 0;
        public short fileOffset = 0;
        public short fileExtension = 0;
        public string defExt = null;
        public IntPtr custData = IntPtr.Zero;
        public IntPtr hook = IntPtr.Zero;
        public string templateName = null;
        public IntPtr reservedPtr = IntPtr.Zero;
        public int reservedInt = 0;
        public int flagsEx = 0;
    }

    private void Start()
    {
        // 注册导出按钮点击事件
        if (exportButton != null)
        {
            // The listener only runs the combine step; the export follows from the delayed Invoke
            // at the end of it.
            exportButton.onClick.AddListener(CombineTest);
        }
    }

    public void CombineTest()
    {
        // The results include this object's own MeshFilter, if it has one, as well as those of all
        // descendants.
        MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();
        CombineInstance[] combine = new CombineInstance[meshFilters.Length];
        Material[] mats = new Material[meshFilters.Length];

        // Each child's local-to-world matrix is multiplied by this matrix, which expresses the
        // child mesh in this object's local space.
        Matrix4x4 worldToLocalMatrix = transform.worldToLocalMatrix;

        for (int i = 0; i < meshFilters.Length; i++)
        {
            MeshFilter mf = meshFilters[i];
            MeshRenderer mr = meshFilters[i].GetComponent<MeshRenderer>();
            if (mr == null) continue;

            combine[i].mesh = mf.sharedMesh;
            combine[i].transform = worldToLocalMatrix * mf.transform.localToWorldMatrix;
            // The source renderers are hidden so that only the combined mesh stays visible.
            mr.enabled = false;
            mats[i] = mr.sharedMaterial;
        }

        GameObject newMesh = new GameObject("NewGameobject");
        newMesh.AddComponent<MeshFilter>();
        newMesh.AddComponent<MeshRenderer>();
        newMesh.transform.localPosition = transform.localPosition;
        newMesh.transform.localRotation = transform.localRotation;

        MeshFilter newMf = newMesh.GetComponent<MeshFilter>();
        Mesh newMe = new Mesh();
        newMe.name = "Combined";
        newMf.mesh = newMe;
        // Passing false keeps one submesh per CombineInstance, so submesh i lines up with mats[i].
        newMe.CombineMeshes(combine, false);

        MeshRenderer newMr = newMesh.GetComponent<MeshRenderer>();
        // The array order matches the submesh order produced above.
        newMr.sharedMaterials = mats;
        newMr.enabled = true;

        MeshCollider newMc = this.GetComponent<MeshCollider>();
        if (newMc != null)
        {
            // Only a MeshCollider on this object is updated, and this object is deactivated right
            // after.
            newMc.sharedMesh = newMe;
        }

        combinedMeshObject = newMesh;
        this.gameObject.SetActive(false);
        // The method is looked up by its string name, so renaming ExportCombinedMesh would stop it
        // from being called.
        Invoke("ExportCombinedMesh",2);
    }

    // 导出合并后的模型
    public void ExportCombinedMesh()
    {
        if (combinedMeshObject == null)
        {
            return;
        }

        MeshFilter meshFilter = combinedMeshObject.GetComponent<MeshFilter>();
        if (meshFilter == null || meshFilter.sharedMesh == null)
        {
            return;
        }

        // 指定3D打印文件夹
        string allowedFolder = @"C:\3DPrint";

        // 确保目录存在
        if (!Directory.Exists(allowedFolder))
        {
            Directory.CreateDirectory(allowedFolder);
        }

        // 保存当前目录
        string originalDirectory = Directory.GetCurrentDirectory();

        try
        {
            // 创建文件保存对话框
            OpenFileName ofn = new OpenFileName();

            // The dialog API reads structSize to recognize the layout, so it must be set before
            // the call.
            ofn.structSize = Marshal.SizeOf(ofn);
            System.Diagnostics.Process currentProcess = System.Diagnostics.Process.GetCurrentProcess();
            ofn.dlgOwner = currentProcess.MainWindowHandle;

            // 如果获取不到窗口句柄，尝试备用方法
            if (ofn.dlgOwner == IntPtr.Zero)
            {
                ofn.dlgOwner = GetActiveWindow();
            }
            // 设置过滤器 - 只允许 .obj 文件
            ofn.filter = "OBJ Files\0*.obj\0All Files\0*.*\0";

            // 设置文件名
            ofn.file = new string(new char[256]);
            // maxFile gives the dialog the size of the buffer that receives the chosen path, which
            // is then read back from ofn.file.
            ofn.maxFile = ofn.file.Length;

            // 设置文件标题
            ofn.fileTitle = new string(new char[64]);
            ofn.maxFileTitle = ofn.fileTitle.Length;

            // 设置初始目录
            ofn.initialDir = allowedFolder;

            // 设置对话框标题
            ofn.title = "保存模型文件";

            // 设置默认扩展名
            ofn.defExt = "obj";

            // OFN flags (OFN_EXPLORER | OFN_NOCHANGEDIR)
            ofn.flags = 0x00080000 | 0x00000008;

            // 显示保存文件对话框
            if (GetSaveFileName(ofn))
            {
                // 确保文件名有 .obj 扩展名
                string filePath = ofn.file;
                // For example, if the user enters "part", the path becomes "part.obj". A name that
                // already ends in ".OBJ" is left as it is, because the comparison ignores case.
                if (!filePath.EndsWith(".obj", StringComparison.OrdinalIgnoreCase))
                {
                    filePath += ".obj";
                }

                // 写入 OBJ 文件
                try
                {
                    // Any exception raised while writing is caught and ignored, so a failed write
                    // gives no feedback.
                    using (StreamWriter writer = new StreamWriter(filePath))
                    {
                        Mesh mesh = meshFilter.sharedMesh;

                        // 写入顶点数据
                        foreach (Vector3 v in mesh.vertices)
                        {
                            // Negating X turns Unity's left-handed coordinates into the
                            // right-handed convention of OBJ files. Normals at 203 are flipped the
                            // same way.
                            Vector3 mirrored = v;
                            mirrored.x = -mirrored.x; // 镜像X轴
                            writer.WriteLine("v " + mirrored.x + " " + mirrored.y + " " + mirrored.z);
                        }

                        // 写入UV坐标
                        foreach (Vector2 uv in mesh.uv)
                        {
                            writer.WriteLine("vt " + uv.x + " " + uv.y);
                        }

                        // 写入法线
                        foreach (Vector3 n in mesh.normals)
                        {
                            Vector3 mirrored = n;
                            mirrored.x = -mirrored.x; // 镜像X轴
                            writer.WriteLine("vn " + mirrored.x + " " + mirrored.y + " " + mirrored.z);
                        }

                        // 写入面数据
                        int[] triangles = mesh.triangles;
                        for (int i = 0; i < triangles.Length; i += 3)
                        {
                            // OBJ格式顶点索引从1开始，而Unity从0开始，所以需要+1
                            int v1 = triangles[i] + 1;
                            // Mirroring X reverses the triangle winding, so the second and third
                            // indices are swapped to keep faces pointing outward. For example,
                            // Unity triangle 0,1,2 is written as "f 1/1/1 3/3/3 2/2/2".
                            int v2 = triangles[i + 2] + 1;
                            int v3 = triangles[i + 1] + 1;
                            // The same index is used for position, UV and normal, because the mesh
                            // stores all three per vertex in parallel arrays.
                            writer.WriteLine("f " + v1 + "/" + v1 + "/" + v1 + " " +
                                             v2 + "/" + v2 + "/" + v2 + " " +
                                             v3 + "/" + v3 + "/" + v3);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        finally
        {
            // 恢复原始工作目录
            Directory.SetCurrentDirectory(originalDirectory);
        }
    }
}
