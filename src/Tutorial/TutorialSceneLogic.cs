/*
 * Runs a scripted offline tutorial of five stages from one Start coroutine. Each stage rebuilds
 * the player character from a saved copy of the player info, gives it a weapon set up for that
 * stage, activates the stage content and fades in, then polls the public CanMoveToNextStage flag.
 * Once the flag is set, it shows the success caption, fades out, hides the content and clears the
 * flag. After the last stage the first-log-in flag is cleared on the server, and ExitFromTutorial
 * restores the saved info, leaves Photon offline mode and returns to the Saloon.
 */
using System.Collections;

using UnityEngine;

namespace Tutorial
{
    internal sealed class TutorialSceneLogic : MonoBehaviour
    {
        private const float FadeTime = 1f;

        #region Editor variables

        public Transform SpawnPosition;

        public bool CanMoveToNextStage;

        public GameObject MainWeapon;

        public GameObject[] StageContentRoots;
        public string[] StageCaptions;

        public string SuccessCaption;
        public string NeedReloadCaption;
        public string ReloadEndCaption;
        public string ShootAgainCaption;
        public string TutorialFinishCaption;

        #endregion

        #region Scene logic

        // cache
        private PlayerInfo _savedPlayerInfo;
        private CameraControl _cameraControl;
        private GameObject _character;
        private BattlePlayerController _battlePlayerController;

        /// <summary>
        /// Null until a stage's weapon is added a frame after the character is built, and null
        /// again once the character is destroyed.
        /// </summary>
        public Weapon CurrentWeapon
        {
            get; private set;
        }

        IEnumerator Start()
        {
            // busy start
            UnitySingleton<LoadingIndicatorManager>.Instance.IsActive = false; // for scene pause 

            _cameraControl = FindObjectOfType<CameraControl>();

            // The back button appears only for users past their first log-in.
            UnitySingleton<BattleGuiManager>.Instance.SetBackButtonVisible(!ServerHelper.Server.CurrentUserInfo.FirstLogIn);
            UnitySingleton<BattleGuiManager>.Instance.OnBackEvent += OnBackPressed;

            // init visibility
            UnitySingleton<FadeManager>.Instance.SetFade(FadeTime);

            SetCaption(string.Empty);
            CanMoveToNextStage = false;

            int currentStage = -1;

            // take into account any disconnections
            PhotonSingleton<CloudConnect>.Instance.Disconnect();
            // Offline mode is set after disconnecting, so Photon calls during the tutorial run
            // locally.
            PhotonNetwork.offlineMode = true;

            // hide enemy healthbar
            UnitySingleton<BattleGuiManager>.Instance.SetEnemyHealthBarVisible(false);

            // This copy is put back into InfoHolder when the tutorial exits; a missing copy is
            // replaced by a default character.
            _savedPlayerInfo = InfoHolder.GetPlayerInfoAsCopy();
            if(_savedPlayerInfo == null)
            {
                _savedPlayerInfo = new PlayerInfo();
                _savedPlayerInfo.SetToDefaultCharacter(null);
            }

            // infinite 
            while (true)
            {
                // find next stage
                currentStage = GenerateNextStage(currentStage);

                // GenerateNextStage returns -1 after stage 4, which ends the loop.
                if(currentStage == -1)
                {
                    // tutorial is over: the first-log-in flag is cleared before the Saloon reads it
                    var firstLogIn = ServerHelper.Server.SetFirstLogIn(false);
                    firstLogIn.Start();
                    // Polls once per frame until the server call leaves Waiting; the exit follows
                    // whatever the result.
                    while (firstLogIn.OperationState == BackendService.OperationState.Waiting)
                        yield return null;
                    ExitFromTutorial();
                    yield break;
                }

                // after we got next stage - fade in visually meanwhile
                _cameraControl.Enabled = true;
                UnitySingleton<FadeManager>.Instance.StartFadeTo(0, FadeTime);

                // wait until user will not perform action
                while (!CanMoveToNextStage)
                {
                    // The flag is checked every half second, so a stage can end up to 0.5 s after
                    // the flag is set.
                    yield return new WaitForSeconds(0.5f);
                }

                // perform one call on until success next stage
                if (!string.IsNullOrEmpty(SuccessCaption))
                {
                    SetCaption(SuccessCaption);
                }

                // delay before exit
                yield return new WaitForSeconds(2f);

                // Fading to 1 returns to the state set at start; waiting FadeTime lets the fade
                // finish before the content is hidden.
                UnitySingleton<FadeManager>.Instance.StartFadeTo(1, FadeTime); // begin fading out

                yield return new WaitForSeconds(FadeTime);

                // we are black visually for now

                // hide cameracontrol
                _cameraControl.Enabled = false;
                StageContentRoots[currentStage].SetActive(false);
                // Clearing the flag here is needed, or the next stage would pass its wait at once.
                CanMoveToNextStage = false;
            }
        }

        int GenerateNextStage(int currentStage)
        {
            ++currentStage;

            switch (currentStage)
            {
                // The arguments are tilt lock, reload lock, bullet count, no recoil and grenade.
                // Stage 0 locks both and gives infinite bullets without recoil; stages 1 and 2
                // lock reload only with infinite bullets; stage 3 locks nothing and starts empty;
                // stage 4 locks reload, starts empty and adds a grenade.
                case 0: GenerateStage(currentStage, true, true, -1, true, false); break;
                case 1:
                case 2: GenerateStage(currentStage, false, true, -1, false, false); break;
                case 3: GenerateStage(currentStage, false, false, 0, false, false); break;
                case 4: GenerateStage(currentStage, false, true, 0, false, true); break;
                default: currentStage = -1; break; // exit
            }

            return currentStage;
        }

        void DestroyCharacter()
        {
            if (_character != null)
            {
                // cleanup
                CurrentWeapon = null;
                _battlePlayerController = null;

                Destroy(_character);
                _character = null;
            }
        }

        void RegenerateCharacter()
        {
            // prevent multiple enter
            DestroyCharacter();

            // Called for every stage, so each stage starts with a fresh character built with the
            // Tutorial body type.
            _character = CharacterInstantiator.InstantiateCharacter(_savedPlayerInfo, CharacterGenerator.BodyType.Tutorial);

            _battlePlayerController = _character.GetComponent<BattlePlayerController>();

            _character.transform.position = SpawnPosition.position;
        }

        void RestoreCamera(bool tiltLock, bool reloadLock)
        {
            // Reads _character, so it must run after RegenerateCharacter.
            _cameraControl.Target = Utils.FindChild(_character.transform, "CameraTarget");

            _cameraControl.IsTiltLocked = tiltLock;
            _cameraControl.IsReloadingLocked = reloadLock;
        }

        void AddWeapon(int bulletCount, bool noRecoil, bool addGrenade)
        {
            StartCoroutine(OnAddWeapon(bulletCount, noRecoil, addGrenade));
        }

        // NGUITools.LoadAssetFromResources in weapon requires callback
        IEnumerator OnAddWeapon(int bulletCount, bool noRecoil, bool addGrenade)
        {
            // let system initialize
            yield return null;

            var weapon = (Instantiate(MainWeapon) as GameObject).GetComponent<Weapon>();

            // A count of -1 means infinite bullets; a count of 0 empties the weapon, which is done
            // after Init.
            weapon.InfiniteBullets = bulletCount == -1;
            if (noRecoil)
                weapon.recoil = 0;
            weapon.Init(MainWeapon.name);

            // remove bullets after!
            if (bulletCount == 0)
                weapon.RemoveAllBullets();

            // IMPORTANT: must be after initialize, because too many side effects are made in it
            _battlePlayerController.AssignWeaponController(weapon);
            CurrentWeapon = weapon;

            // With weapon name W and gender Male, the path is Animators/Battle/W/Male/WAnimator.
            var animCtrl = Resources.Load(string.Format("Animators/Battle/{0}/{1}/{0}Animator", weapon.name, _savedPlayerInfo.Gender)) as RuntimeAnimatorController;

            _battlePlayerController.AssignAnimatorController(animCtrl);

            
            if(addGrenade)
            {
                _character.GetComponent<GrenadePouchOffline>().Equip();
            }

            // The HUD shows the count after any emptying, for example 0 in stages 3 and 4.
            UnitySingleton<BattleGuiManager>.Instance.UpdateAmmosNumber(weapon.CurrentBulletCount);
        }

        #endregion

        #region Events handlers

        void OnBackPressed()
        {
            ExitFromTutorial();
        }

        #endregion

        #region Public interface

        public void UseSecondaryWeapon()
        {
            if (_character != null)
            {
                Debug.Log("USE_SECONDARY");
                var controller = _character.GetComponent<BattlePlayerControllerKeyboard>();
                controller.IsSecondaryKeyDown = true;
            }
        }

        public void ExitFromTutorial()
        {
            // Reached from the back button or after the last stage; the holder is cleared and
            // refilled with the copy taken at start, so the Saloon gets that info.
            DestroyCharacter();

            InfoHolder.ClearPlayerInfo();

            if(_savedPlayerInfo != null)
            {
                InfoHolder.SetInitialPlayerInfo(_savedPlayerInfo);
            }

            UnitySingleton<BattleGuiManager>.Instance.OnBackEvent -= OnBackPressed;

            PhotonNetwork.offlineMode = false;

            PhotonSingleton<CloudConnect>.Instance.Connect();

            UnitySingleton<SceneTraversal>.Instance.MoveToSaloonScene();
        }

        public void SetEnemy(GameObject enemy)
        {
            PhotonSingleton<BattleManager>.Instance.Enemy = enemy;
        }

        public void SetCaption(string text)
        {
            // Turns the two-character text backslash-n in captions into real line breaks.
            UnitySingleton<BattleGuiManager>.Instance.SetHelpCaption(text.Replace("\\n", "\n"));
        }

        #endregion

        #region Internal methods

        void GenerateStage(int stageID, bool tiltLock, bool reloadLock, int bulletCount, bool noRecoil, bool addGrenade)
        {
            SetCaption(StageCaptions[stageID]);

            // reset or force look at
            var lookAt = StageContentRoots[stageID].transform.FindChild("ForceLookAt");
            // A stage root may hold a ForceLookAt child to aim the camera; without one, the camera
            // target is reset.
            if (lookAt != null)
            {
                _cameraControl.ForceLookAt = lookAt.position;
            }
            else
            {
                _cameraControl.ResetTarget();
            }

            // The weapon is attached a frame later by OnAddWeapon, while the camera and stage
            // content are set now.
            RegenerateCharacter();
            AddWeapon(bulletCount, noRecoil, addGrenade);
            RestoreCamera(tiltLock, reloadLock);
            StageContentRoots[stageID].SetActive(true);
        }

        #endregion
    }
}
