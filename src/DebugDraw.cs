/*
 * Builds simple vertex-coloured meshes on the host GameObject at runtime: a flat quad sized from
 * the _center and _size fields, a unit quad in a given colour, or a box of a given size. Each
 * builder adds a new MeshFilter and MeshRenderer and a fresh material using the
 * Mobile/Transparent/Vertex Color shader, then fills the mesh. Because the components are added on
 * every call, each GameObject should receive only one builder call.
 */
using UnityEngine;
/// <summary>
/// 矩形描画用クラス
/// </summary>
public class DebugDraw : MonoBehaviour
{
    /// <summary>
    /// Rect centre for the parameterless CreateRect2D. Only x and y are read, and the quad always
    /// lies at z = 0.
    /// </summary>
    public Vector3 _center;
    /// <summary>
    /// Full width and height of that rect, halved to find the edges. For example, _size (2, 1) with
    /// centre (0, 0) spans x from -1 to 1 and y from -0.5 to 0.5.
    /// </summary>
    public Vector3 _size;
    /// <summary>
    /// Colour written to all four vertices by the parameterless CreateRect2D.
    /// </summary>
    public Color _color;
    public GameObject _parent;

    /// <summary>
    /// レクトを生成
    /// </summary>
    public void CreateRect2D()
    {
        

        MeshFilter meshFilter = gameObject.AddComponent<MeshFilter>();
        MeshRenderer meshRenderer = gameObject.AddComponent<MeshRenderer>();
        // A new material instance is made on each call. Tinting comes from the per-vertex colours
        // set below.
        meshRenderer.material = new Material(Shader.Find("Mobile/Transparent/Vertex Color"));


        //meshFilterのメッシュを初期化
        Mesh mesh = meshFilter.mesh;
        // Clearing first keeps old vertex, uv or triangle data from mismatching the new arrays.
        mesh.Clear();


        Vector3 halfSize = _size / 2;
        float left = _center.x - halfSize.x;
        float right = _center.x + halfSize.x;
        float top = _center.y + halfSize.y;
        float bottom = _center.y - halfSize.y;



        //頂点　((右上)(左下)(左上)(右下))
        mesh.vertices = new Vector3[]
        {
            new Vector3(right, top,    0),
            new Vector3(left,  bottom, 0),
            new Vector3(left,  top,    0),
            new Vector3(right, bottom, 0),
        };
        //uv座標
        mesh.uv = new Vector2[]
        {
            new Vector2(1, 1),
            new Vector2(0, 0),
            new Vector2(0, 1),
            new Vector2(1, 0),
        };
        //三角の作り方((0、1、2の頂点)の三角と(3、1、0)を作る)
        mesh.triangles = new int[] { 0, 1, 2, 3, 1, 0 };


        // One colour per vertex, so the length must match the four vertices above.
        mesh.colors = new Color[]
        {
             _color,
            _color,
            _color,
             _color
        };

        //法線ベクトルの再構築
        mesh.RecalculateNormals();
        //境界ボリュームの再構築
        mesh.RecalculateBounds();
    }


        /// <summary>
    /// レクトを生成(色指定)
    /// </summary>
    public void CreateRect2D(Color color)
    {
        
        // This overload ignores _center and _size.
        MeshFilter meshFilter = gameObject.AddComponent<MeshFilter>();
        MeshRenderer meshRenderer = gameObject.AddComponent<MeshRenderer>();
        meshRenderer.material = new Material(Shader.Find("Mobile/Transparent/Vertex Color"));


        //meshFilterのメッシュを初期化
        Mesh mesh = meshFilter.mesh;
        mesh.Clear();

        // A fixed unit quad centred on the origin, so its size comes only from the transform's
        // scale.
        float left = -0.5f;
        float right = 0.5f;
        float top = 0.5f;
        float bottom = -0.5f;
     

       
        //頂点　((右上)(左下)(左上)(右下))
        mesh.vertices = new Vector3[]
        {
            new Vector3(right, top,    0),
            new Vector3(left,  bottom, 0),
            new Vector3(left,  top,    0),
            new Vector3(right, bottom, 0),
        };
        //uv座標
        mesh.uv = new Vector2[]
        {
            new Vector2(1, 1),
            new Vector2(0, 0),
            new Vector2(0, 1),
            new Vector2(1, 0),
        };
        //三角の作り方((0、1、2の頂点)の三角と(3、1、0)を作る)
        mesh.triangles = new int[] { 0, 1, 2, 3, 1, 0 };

        mesh.colors = new Color[]
        {
            color,
            color,
            color,
            color
        };

        //法線ベクトルの再構築
        mesh.RecalculateNormals();
        //境界ボリュームの再構築
        mesh.RecalculateBounds();
    }


 
    /// <summary>
    /// Builds 24 vertices, four per face, so that shared corners can carry a different normal and
    /// UV on each face.
    /// </summary>
    public void CreateBox(Vector3 size ,Color color)
    {
        
        MeshFilter meshFilter = gameObject.AddComponent<MeshFilter>();
        MeshRenderer meshRenderer = gameObject.AddComponent<MeshRenderer>();
        meshRenderer.material = new Material(Shader.Find("Mobile/Transparent/Vertex Color"));


        //meshFilterのメッシュを初期化
        Mesh mesh = meshFilter.mesh;
        mesh.Clear();


        float width =  size.x ;
        float height = size.y ;
        float depth =  size.z ;

        
        // Eight corners of a box centred on the origin. p0 to p3 form the bottom (y = -h/2), and
        // p4 to p7 sit directly above them. For size (2, 4, 6), p0 is (-1, -2, 3).
        Vector3 p0 = new Vector3(-width * .5f, -height * .5f,  depth * .5f);
        Vector3 p1 = new Vector3( width * .5f, -height * .5f,  depth * .5f);
        Vector3 p2 = new Vector3( width * .5f, -height * .5f, -depth * .5f);
        Vector3 p3 = new Vector3(-width * .5f, -height * .5f, -depth * .5f);
        Vector3 p4 = new Vector3(-width * .5f,  height * .5f,  depth * .5f);
        Vector3 p5 = new Vector3( width * .5f,  height * .5f,  depth * .5f);
        Vector3 p6 = new Vector3( width * .5f,  height * .5f, -depth * .5f);
        Vector3 p7 = new Vector3(-width * .5f,  height * .5f, -depth * .5f);




        // Corners are repeated per face, so face f occupies indices 4f to 4f+3; the normal, uv and
        // colour arrays must follow this same face order.
        Vector3[] vertices = 
        {
            p0, p1, p2, p3, // 底面
            p7, p4, p0, p3, // 左面
            p4, p5, p1, p0, // 正面
            p6, p7, p3, p2, // 背面
            p5, p6, p2, p1, // 右面
            p7, p6, p5, p4  // 上面
        };

        Vector3 up =  Vector3.up;
        Vector3 down =  Vector3.down;
        Vector3 front = Vector3.forward;
        Vector3 back = Vector3.back;
        Vector3 left = Vector3.left;
        Vector3 right = Vector3.right;

        
        // Normals are set explicitly per face in the vertex order, which is why RecalculateNormals
        // is not called for the box.
        Vector3[] normales = 
        {
            down,   down,   down,  down,  // 底面
            left,   left,   left,  left,  // 左面
            front,  front,  front, front,  // 正面
            back, back, back, back,  // 背面
            right,   right,   right,  right,  // 右面
            up, up, up, up  // 上面
        };



        Vector2 _00 = new Vector2( 0f, 0f );
        Vector2 _10 = new Vector2( 1f, 0f );
        Vector2 _01 = new Vector2( 0f, 1f );
        Vector2 _11 = new Vector2( 1f, 1f );

        // Every face maps its four vertices to the same UV corners in the same order.
        Vector2[] uv = new Vector2[] { 
            _11, _01, _00, _10,
            _11, _01, _00, _10,
            _11, _01, _00, _10,
            _11, _01, _00, _10,
            _11, _01, _00, _10,
            _11, _01, _00, _10
        };


        // Two triangles per face, (4f+3, 4f+1, 4f) and (4f+3, 4f+2, 4f+1). For the front face, f =
        // 2, this gives 11, 9, 8 and 11, 10, 9.
        int[] triangles = new int[]
        {
            3,  1,  0,
            3,  2,  1,    // 底面
            7,  5,  4,
            7,  6,  5,    // 左面
            11, 9,  8,
            11, 10, 9,    // 正面
            15, 13, 12,
            15, 14, 13,    // 背面
            19, 17, 16,    
            19, 18, 17,    // 右面
            23, 21, 20,
            23, 22, 21     // 上面
        };

        // 24 entries, one for each vertex.
        Color[] colors = new Color[]
        {
            color,
            color,
            color,
            color,
            color,
            color,
            color,
            color,
            color,
            color,
            color,
            color,
            color,
            color,
            color,
            color,
            color,
            color,
            color,
            color,
            color,
            color,
            color,
            color
        };

        //頂点
        mesh.vertices = vertices;
        //法線
        mesh.normals = normales;

        //uv座標
        mesh.uv = uv;

        //三角形
        mesh.triangles = triangles;

        mesh.colors = colors;


        //境界ボリュームの再構築
        mesh.RecalculateBounds();

        // 最適化
        mesh.Optimize();
    }
}
