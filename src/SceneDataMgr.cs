/*
 * Loads a level's asset bundles, picks one room prefab name for each cell of the level grid (by
 * weighted random when a cell has several candidates), then puts the player in the start room.
 * UpdateGameScene works out the neighbouring cell, Switch loads that room, and SetGameScene moves
 * the player into it and restores each SceneItemController's saved state from sceneDatas. Every
 * subscription that writes room state back is kept in the shared disposable, and Switch clears it
 * before the next room loads. Grid positions such as curPlayerMapPos are 1-based, while mapName
 * and sceneDatas are indexed [y - 1, x - 1]. Clear destroys the player and the room and drops all
 * saved room state.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using HutongGames.PlayMaker;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

    public static class SceneDataMgr
    {
        /// <summary>
        /// Saved state for each room, indexed [row, column] from 0. A cell stays null until
        /// SetGameScene first enters that room, and its data survives later room switches until
        /// Clear sets the whole array to null.
        /// </summary>
        private static ScenenData[,] sceneDatas;
        private static SceneConfig sceneConfig;
        /// <summary>
        /// Holds Init's loading subscription and the per-room write-back subscriptions. Switch and
        /// Clear both clear it, so anything added here lasts only until the next room change.
        /// </summary>
        private static CompositeDisposable disposable = new CompositeDisposable();
        /// <summary>
        /// 1-based cell of the room the player is in. Switch sets it only after it has found a room
        /// name for the cell.
        /// </summary>
        public static ScenePos curPlayerMapPos;

        public static GameScene GameScene { get; private set; }
        public static GameObject Player { get; private set; }

        public static SceneConfig Current
        {
            get
            {
                return sceneConfig;
            }
        }

        /// <summary>
        /// Runs asynchronously: nothing is set until the three bundles have loaded. If no
        /// SceneConfig has this id, the callback logs an error and stops, and sceneConfig is left
        /// null.
        /// </summary>
        public static void Init( int id )
        {

            AssetBundleMgr.LoadAssetBundlesAsync( AssetBundleConst.HuoYanShan, AssetBundleConst.Player, AssetBundleConst.Audios )
                .Subscribe( bundles =>
                {

                    sceneConfig = Array.Find( GameManager.Instance.config.SceneConfigs, config => config.id == id );
                    if( sceneConfig == null )
                    {
                        Debug.LogError( "错误的关卡配置" + id );
                        return;
                    }

                    Player = AssetBundleMgr.LoadAssetBundle( AssetBundleConst.Player, "player" );
                    // Rows come from boxPos.y and columns from boxPos.x. Any cell with no SceneMap
                    // entry stays null, and UpdateGameScene and Switch treat a null cell as having
                    // no room.
                    sceneConfig.mapName = new string[ sceneConfig.boxPos.y, sceneConfig.boxPos.x ];
                    sceneDatas = new ScenenData[ sceneConfig.boxPos.y, sceneConfig.boxPos.x ];

                    for( int i = 0; i < sceneConfig.SceneMap.Length; i++ )
                    {

                        SceneMap info = sceneConfig.SceneMap[ i ];
                        if( info.mapNames.Length <= 0 )
                        {
                            Debug.LogError( "地图配置错误" + sceneConfig.id + " index:" + i );
                            continue;
                        }
                        else
                        {
                            string mapname = string.Empty;
                            // With zero or one weights, the first name is used without rolling.
                            if( info.probabilitys.Length <= 1 )
                            {
                                mapname = info.mapNames[ 0 ];
                            }
                            else
                            {
                                int selectIndex = 0;
                                float totalProbability = 0;
                                // The integer overload excludes its upper bound, so the roll is a
                                // whole number from 1 to 100. Weights {30, 50, 20} with a roll of
                                // 45: 45 > 30, so the total becomes 30; then 45 <= 80, so index 1
                                // is chosen. If the weights add up to less than the roll, no entry
                                // is reached and index 0 stays chosen.
                                float totalRand = UnityEngine.Random.Range( 1, 101 );
                                for( int j = 0; j < info.probabilitys.Length; j++ )
                                {
                                    int probability = info.probabilitys[ j ];
                                    if( totalRand <= totalProbability + probability )
                                    {
                                        selectIndex = j;
                                        break;
                                    }
                                    totalProbability += probability;
                                }
                                mapname = info.mapNames[ selectIndex ];
                            }

                            // info.x and info.y are 1-based, so the SceneMap entry at (1,1) fills
                            // mapName[0,0].
                            sceneConfig.mapName[ info.y - 1, info.x - 1 ] = mapname;
                        }

                    }

                    UIModuleMgr.OpenUIModule<BattleUIModule>().InitMiniMap( sceneConfig );
                    // FaceDirection.Not makes GetScenePlayerPos place the player at the room's
                    // defaultPos.
                    Switch( new ScenePos { x = sceneConfig.startPos.x, y = sceneConfig.startPos.y }, FaceDirection.Not );

                } )
                .AddTo( disposable );
        }

        /// <summary>
        /// Turns a 0-based flat index into a 0-based column and row. With boxPos.x = 4, pos 9 gives
        /// x = 1 and y = 2.
        /// </summary>
        public static ScenePos GetIndex( SceneConfig config, int pos )
        {
            int x = pos % config.boxPos.x;
            int y = pos / config.boxPos.x;

            return new ScenePos { x = x, y = y };
        }


        /// <summary>
        /// Moves one cell in the given direction. DOWN increases y, so row 1 is the top. A cell
        /// past the grid's edge or without a room is no way out: the player stays in this room.
        /// </summary>
        public static void UpdateGameScene( FaceDirection direction )
        {
            if( GameScene == null )
            {
                Debug.LogError( "error: 当前没场景" );
                return;
            }

            ScenePos pos = curPlayerMapPos;
            switch( direction )
            {
                case FaceDirection.DOWN:
                    pos.y += 1;
                    break;
                case FaceDirection.UP:
                    pos.y -= 1;
                    break;
                case FaceDirection.LEFT:
                    pos.x -= 1;
                    break;
                case FaceDirection.RIGHT:
                    pos.x += 1;
                    break;
            }
            // The check is done in 1-based terms. In a 3×2 grid, moving RIGHT from (3,1) gives x =
            // 4 > 3, so nothing happens. A direction outside the four cases leaves pos unchanged,
            // so the current room is loaded again.
            if( pos.x < 1 || pos.y < 1 || pos.x > sceneConfig.boxPos.x || pos.y > sceneConfig.boxPos.y
                || string.IsNullOrEmpty( sceneConfig.mapName[ pos.y - 1, pos.x - 1 ] ) )
            {
                return;
            }
            Switch( pos, direction );
        }

        /// <summary>
        /// Does its steps in order: clear the subscriptions, reset the global "monsters" array,
        /// show the loading screen, detach the player, load and place the new room, unload unused
        /// assets, refresh the minimap, then hide the loading screen.
        /// </summary>
        public static void Switch( ScenePos scenePos, FaceDirection direction )
        {
            // This has to come before the old room is destroyed. Otherwise the OnDestroy
            // subscriptions from SetGameScene would fire as the room is torn down and mark every
            // Destroy-type item in it as gone.
            ClearDisposable();
            FsmArray monsters = PlayMakerGlobals.Instance.Variables.GetFsmArray( "monsters" );
            if( !monsters.IsNone ) monsters.Reset();
            UIMgr.LoadUI<LoadingScreen>();


            //瞬移需要
            Player.transform.SetParent( null );

            string name = sceneConfig.mapName[ scenePos.y - 1, scenePos.x - 1 ];
            // On an empty cell, curPlayerMapPos stays unchanged and the old room stays loaded.
            if( string.IsNullOrEmpty( name ) )
            {
                Debug.Log( "Eroor: 错误的场景 索引 x: " + scenePos.x + " y:" + scenePos.y );
                return;
            }

            curPlayerMapPos = scenePos;
            // The loaded object must carry a GameScene component, because the next line reads it
            // straight away.
            var sceneObject = AssetBundleMgr.LoadAssetBundle( AssetBundleConst.HuoYanShan, name );
            var scene = sceneObject.GetComponent<GameScene>();
            SetGameScene( curPlayerMapPos, scene, GetScenePlayerPos( scene, direction ) );

            Resources.UnloadUnusedAssets();

            UIModuleMgr.OpenUIModule<BattleUIModule>().RefreshMap( scene, sceneConfig );
            UIModuleMgr.OpenUIModule<BattleUIModule>().levelTips = sceneConfig.name;
            UIMgr.UnloadUI<LoadingScreen>();
        }

        /// <summary>
        /// This overload loads a fresh player object and does not unload any previous room or
        /// restore saved item state.
        /// </summary>
        public static void SetGameScene( GameScene scene, Vector3 playerPos )
        {
            GameScene = scene;
            Player = AssetBundleMgr.LoadAssetBundle( AssetBundleConst.Player, "player" );
            Player.transform.SetParent( GameScene.transform, false );
            Player.transform.position = playerPos;
        }

        public static void SetGameScene( ScenePos scenePos, GameScene scene, Vector3 playerPos )
        {
            // The player was already detached in Switch, so destroying the old room here leaves
            // the player alive.
            UnloadCurrentScene();

            GameScene = scene;
            // The parent is set without keeping the world position, and then the entry point is
            // set explicitly.
            Player.transform.SetParent( GameScene.transform, false );
            Player.transform.position = playerPos;
            ScenenData data = sceneDatas[ scenePos.y - 1, scenePos.x - 1 ];
            if( data == null )
            {
                data = new ScenenData();
                data.destroyDic = new Dictionary<int, bool>();
                data.statusDic = new Dictionary<int, object>();
                sceneDatas[ scenePos.y - 1, scenePos.x - 1 ] = data;
            }
            // Inactive children are included, so items hidden on an earlier visit still get ids
            // and are counted in the index order.
            var controllers = GameScene.GetComponentsInChildren<SceneItemController>( true );
            for( int i = 0; i < controllers.Length; ++i )
            {
                var controller = controllers[ i ];
                // The id is 10000 plus the controller's index in hierarchy order, so the third
                // controller gets 10002. Saved state is matched by this id, so it only lines up if
                // the prefab's hierarchy keeps the same order on every load.
                controller.id = 10000 + i; //后面策划要求id记录系统改变，使用后面的1万id
                if( controller.controllerType == ControllerType.Destroy )
                {
                    bool isActive = false;
                    // An id not seen before counts as active and is recorded as true.
                    var isKnown = data.destroyDic.TryGetValue( controller.id, out isActive );
                    if( !isKnown )
                    {
                        data.destroyDic.Add( controller.id, true );
                        isActive = true;
                    }

                    if( isActive )
                    {
                        controller.gameObject.OnDestroyAsObservable().Subscribe( unit =>
                        {
                            data.destroyDic[ controller.id ] = false;
                        } ).AddTo( disposable );
                    }
                    else
                    {
                        controller.gameObject.SetActive( false );
                    }
                }
                else if( controller.controllerType == ControllerType.Status )
                {
                    // A saved non-null status is applied with SetData. A null or missing status
                    // leaves the controller's own data as it is, and a missing id is recorded as
                    // null.
                    object status = null;
                    data.statusDic.TryGetValue( controller.id, out status );
                    if( status != null )
                    {
                        controller.SetData( status );
                    }
                    else if( !data.statusDic.ContainsKey( controller.id ) )
                    {
                        data.statusDic.Add( controller.id, null );
                    }

                    // Writes every change of the controller's Data back into statusDic, so the
                    // latest value is what the next visit restores.
                    controller.ObserveEveryValueChanged( o => o.Data ).Subscribe( o =>
                    {
                        data.statusDic[ controller.id ] = o;
                    } ).AddTo( disposable );
                }
            }
        }

        /// <summary>
        /// The player enters on the side opposite the move. Moving LEFT into a room puts the player
        /// at its rightPos, and moving UP puts the player at its downPos.
        /// </summary>
        public static Vector2 GetScenePlayerPos( GameScene scene, FaceDirection direction )
        {
            switch( direction )
            {
                case FaceDirection.Not:
                    return scene.defaultPos;
                case FaceDirection.LEFT:
                    return scene.rightPos;
                case FaceDirection.RIGHT:
                    return scene.leftPos;
                case FaceDirection.UP:
                    return scene.downPos;
                case FaceDirection.DOWN:
                    return scene.upPos;
                default:
                    return scene.defaultPos;
            }
        }

        public static void ClearDisposable()
        {
            disposable.Clear();
        }

        public static void UnloadCurrentScene()
        {
            if( GameScene != null )
            {
                UnityEngine.Object.Destroy( GameScene.gameObject );
                GameScene = null;
            }
        }

        /// <summary>
        /// Destroys the player and the current room, and drops every room's saved state. Init
        /// builds sceneDatas again before it is used.
        /// </summary>
        public static void Clear()
        {
            if( Player != null )
                UnityEngine.Object.Destroy( Player );

            if( GameScene != null )
                UnityEngine.Object.Destroy( GameScene.gameObject );

            disposable.Clear();
            sceneDatas = null;
        }
  
    }
