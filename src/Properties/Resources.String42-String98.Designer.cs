namespace ProgramRelayFBD.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс был автоматически создан при помощи StronglyTypedResourceBuilder
    // класс с помощью таких средств, как ResGen или Visual Studio.
    // Для добавления или удаления члена измените файл .ResX и снова запустите ResGen
    // с параметром /str или заново постройте свой проект VS.
    public partial class Resources {

        public static string String42 {
            get {
                return ResourceManager.GetString("String42", resourceCulture);
            }
        }
        
        public static string String420 {
            get {
                return ResourceManager.GetString("String420", resourceCulture);
            }
        }


        public static string String421 {
            get {
                return ResourceManager.GetString("String421", resourceCulture);
            }
        }

        public static string String422 {
            get {
                return ResourceManager.GetString("String422", resourceCulture);
            }
        }

        public static string String423 {
            get {
                return ResourceManager.GetString("String423", resourceCulture);
            }
        }

        public static string String424 {
            get {
                return ResourceManager.GetString("String424", resourceCulture);
            }
        }

        public static string String425 {
            get {
                return ResourceManager.GetString("String425", resourceCulture);
            }
        }

        public static string String427 {
            get {
                return ResourceManager.GetString("String427", resourceCulture);
            }
        }

        public static string String428 {
            get {
                return ResourceManager.GetString("String428", resourceCulture);
            }
        }

        public static string String43 {
            get {
                return ResourceManager.GetString("String43", resourceCulture);
            }
        }

        public static string String430 {
            get {
                return ResourceManager.GetString("String430", resourceCulture);
            }
        }

        public static string String431 {
            get {
                return ResourceManager.GetString("String431", resourceCulture);
            }
        }

        public static string String432 {
            get {
                return ResourceManager.GetString("String432", resourceCulture);
            }
        }

        public static string String433 {
            get {
                return ResourceManager.GetString("String433", resourceCulture);
            }
        }

        public static string String434 {
            get {
                return ResourceManager.GetString("String434", resourceCulture);
            }
        }

        public static string String435 {
            get {
                return ResourceManager.GetString("String435", resourceCulture);
            }
        }

        public static string String436 {
            get {
                return ResourceManager.GetString("String436", resourceCulture);
            }
        }

        public static string String437 {
            get {
                return ResourceManager.GetString("String437", resourceCulture);
            }
        }

        public static string String438 {
            get {
                return ResourceManager.GetString("String438", resourceCulture);
            }
        }

        public static string String439 {
            get {
                return ResourceManager.GetString("String439", resourceCulture);
            }
        }

        public static string String44 {
            get {
                return ResourceManager.GetString("String44", resourceCulture);
            }
        }

        public static string String440 {
            get {
                return ResourceManager.GetString("String440", resourceCulture);
            }
        }

        public static string String441 {
            get {
                return ResourceManager.GetString("String441", resourceCulture);
            }
        }

        public static string String442 {
            get {
                return ResourceManager.GetString("String442", resourceCulture);
            }
        }

        public static string String443 {
            get {
                return ResourceManager.GetString("String443", resourceCulture);
            }
        }

        public static string String444 {
            get {
                return ResourceManager.GetString("String444", resourceCulture);
            }
        }

        public static string String445 {
            get {
                return ResourceManager.GetString("String445", resourceCulture);
            }
        }

        public static string String446 {
            get {
                return ResourceManager.GetString("String446", resourceCulture);
            }
        }

        public static string String449 {
            get {
                return ResourceManager.GetString("String449", resourceCulture);
            }
        }

        public static string String45 {
            get {
                return ResourceManager.GetString("String45", resourceCulture);
            }
        }

        public static string String450 {
            get {
                return ResourceManager.GetString("String450", resourceCulture);
            }
        }

        public static string String451 {
            get {
                return ResourceManager.GetString("String451", resourceCulture);
            }
        }

        public static string String452 {
            get {
                return ResourceManager.GetString("String452", resourceCulture);
            }
        }

        public static string String453 {
            get {
                return ResourceManager.GetString("String453", resourceCulture);
            }
        }

        public static string String454 {
            get {
                return ResourceManager.GetString("String454", resourceCulture);
            }
        }

        public static string String455 {
            get {
                return ResourceManager.GetString("String455", resourceCulture);
            }
        }

        public static string String456 {
            get {
                return ResourceManager.GetString("String456", resourceCulture);
            }
        }

        public static string String457 {
            get {
                return ResourceManager.GetString("String457", resourceCulture);
            }
        }

        public static string String458 {
            get {
                return ResourceManager.GetString("String458", resourceCulture);
            }
        }

        public static string String459 {
            get {
                return ResourceManager.GetString("String459", resourceCulture);
            }
        }

        public static string String46 {
            get {
                return ResourceManager.GetString("String46", resourceCulture);
            }
        }

        public static string String460 {
            get {
                return ResourceManager.GetString("String460", resourceCulture);
            }
        }

        public static string String462 {
            get {
                return ResourceManager.GetString("String462", resourceCulture);
            }
        }

        public static string String463 {
            get {
                return ResourceManager.GetString("String463", resourceCulture);
            }
        }

        public static string String464 {
            get {
                return ResourceManager.GetString("String464", resourceCulture);
            }
        }

        public static string String465 {
            get {
                return ResourceManager.GetString("String465", resourceCulture);
            }
        }

        public static string String466 {
            get {
                return ResourceManager.GetString("String466", resourceCulture);
            }
        }

        public static string String467 {
            get {
                return ResourceManager.GetString("String467", resourceCulture);
            }
        }

        public static string String468 {
            get {
                return ResourceManager.GetString("String468", resourceCulture);
            }
        }

        public static string String469 {
            get {
                return ResourceManager.GetString("String469", resourceCulture);
            }
        }

        public static string String47 {
            get {
                return ResourceManager.GetString("String47", resourceCulture);
            }
        }

        public static string String470 {
            get {
                return ResourceManager.GetString("String470", resourceCulture);
            }
        }

        public static string String471 {
            get {
                return ResourceManager.GetString("String471", resourceCulture);
            }
        }

        public static string String472 {
            get {
                return ResourceManager.GetString("String472", resourceCulture);
            }
        }

        public static string String473 {
            get {
                return ResourceManager.GetString("String473", resourceCulture);
            }
        }

        public static string String474 {
            get {
                return ResourceManager.GetString("String474", resourceCulture);
            }
        }

        public static string String475 {
            get {
                return ResourceManager.GetString("String475", resourceCulture);
            }
        }

        public static string String476 {
            get {
                return ResourceManager.GetString("String476", resourceCulture);
            }
        }

        public static string String477 {
            get {
                return ResourceManager.GetString("String477", resourceCulture);
            }
        }

        public static string String478 {
            get {
                return ResourceManager.GetString("String478", resourceCulture);
            }
        }

        public static string String479 {
            get {
                return ResourceManager.GetString("String479", resourceCulture);
            }
        }

        public static string String48 {
            get {
                return ResourceManager.GetString("String48", resourceCulture);
            }
        }

        public static string String480 {
            get {
                return ResourceManager.GetString("String480", resourceCulture);
            }
        }

        public static string String481 {
            get {
                return ResourceManager.GetString("String481", resourceCulture);
            }
        }

        public static string String482 {
            get {
                return ResourceManager.GetString("String482", resourceCulture);
            }
        }

        public static string String483 {
            get {
                return ResourceManager.GetString("String483", resourceCulture);
            }
        }

        public static string String484 {
            get {
                return ResourceManager.GetString("String484", resourceCulture);
            }
        }

        public static string String485 {
            get {
                return ResourceManager.GetString("String485", resourceCulture);
            }
        }

        public static string String486 {
            get {
                return ResourceManager.GetString("String486", resourceCulture);
            }
        }

        public static string String488 {
            get {
                return ResourceManager.GetString("String488", resourceCulture);
            }
        }

        public static string String489 {
            get {
                return ResourceManager.GetString("String489", resourceCulture);
            }
        }

        public static string String49 {
            get {
                return ResourceManager.GetString("String49", resourceCulture);
            }
        }

        public static string String490 {
            get {
                return ResourceManager.GetString("String490", resourceCulture);
            }
        }

        public static string String491 {
            get {
                return ResourceManager.GetString("String491", resourceCulture);
            }
        }

        public static string String492 {
            get {
                return ResourceManager.GetString("String492", resourceCulture);
            }
        }

        public static string String493 {
            get {
                return ResourceManager.GetString("String493", resourceCulture);
            }
        }

        public static string String494 {
            get {
                return ResourceManager.GetString("String494", resourceCulture);
            }
        }

        public static string String495 {
            get {
                return ResourceManager.GetString("String495", resourceCulture);
            }
        }

        public static string String496 {
            get {
                return ResourceManager.GetString("String496", resourceCulture);
            }
        }

        public static string String497 {
            get {
                return ResourceManager.GetString("String497", resourceCulture);
            }
        }

        public static string String498 {
            get {
                return ResourceManager.GetString("String498", resourceCulture);
            }
        }

        public static string String499 {
            get {
                return ResourceManager.GetString("String499", resourceCulture);
            }
        }

        public static string String5 {
            get {
                return ResourceManager.GetString("String5", resourceCulture);
            }
        }

        public static string String50 {
            get {
                return ResourceManager.GetString("String50", resourceCulture);
            }
        }

        public static string String501 {
            get {
                return ResourceManager.GetString("String501", resourceCulture);
            }
        }

        public static string String502 {
            get {
                return ResourceManager.GetString("String502", resourceCulture);
            }
        }

        public static string String503 {
            get {
                return ResourceManager.GetString("String503", resourceCulture);
            }
        }

        public static string String504 {
            get {
                return ResourceManager.GetString("String504", resourceCulture);
            }
        }

        public static string String505 {
            get {
                return ResourceManager.GetString("String505", resourceCulture);
            }
        }

        public static string String506 {
            get {
                return ResourceManager.GetString("String506", resourceCulture);
            }
        }

        public static string String507 {
            get {
                return ResourceManager.GetString("String507", resourceCulture);
            }
        }

        public static string String508 {
            get {
                return ResourceManager.GetString("String508", resourceCulture);
            }
        }

        public static string String51 {
            get {
                return ResourceManager.GetString("String51", resourceCulture);
            }
        }

        public static string String510 {
            get {
                return ResourceManager.GetString("String510", resourceCulture);
            }
        }

        public static string String511 {
            get {
                return ResourceManager.GetString("String511", resourceCulture);
            }
        }

        public static string String512 {
            get {
                return ResourceManager.GetString("String512", resourceCulture);
            }
        }

        public static string String513 {
            get {
                return ResourceManager.GetString("String513", resourceCulture);
            }
        }

        public static string String514 {
            get {
                return ResourceManager.GetString("String514", resourceCulture);
            }
        }

        public static string String515 {
            get {
                return ResourceManager.GetString("String515", resourceCulture);
            }
        }

        public static string String516 {
            get {
                return ResourceManager.GetString("String516", resourceCulture);
            }
        }

        public static string String517 {
            get {
                return ResourceManager.GetString("String517", resourceCulture);
            }
        }

        public static string String518 {
            get {
                return ResourceManager.GetString("String518", resourceCulture);
            }
        }

        public static string String519 {
            get {
                return ResourceManager.GetString("String519", resourceCulture);
            }
        }

        public static string String52 {
            get {
                return ResourceManager.GetString("String52", resourceCulture);
            }
        }

        public static string String520 {
            get {
                return ResourceManager.GetString("String520", resourceCulture);
            }
        }

        public static string String521 {
            get {
                return ResourceManager.GetString("String521", resourceCulture);
            }
        }

        public static string String522 {
            get {
                return ResourceManager.GetString("String522", resourceCulture);
            }
        }

        public static string String523 {
            get {
                return ResourceManager.GetString("String523", resourceCulture);
            }
        }

        public static string String524 {
            get {
                return ResourceManager.GetString("String524", resourceCulture);
            }
        }

        public static string String525 {
            get {
                return ResourceManager.GetString("String525", resourceCulture);
            }
        }

        public static string String526 {
            get {
                return ResourceManager.GetString("String526", resourceCulture);
            }
        }

        public static string String527 {
            get {
                return ResourceManager.GetString("String527", resourceCulture);
            }
        }

        public static string String528 {
            get {
                return ResourceManager.GetString("String528", resourceCulture);
            }
        }

        public static string String529 {
            get {
                return ResourceManager.GetString("String529", resourceCulture);
            }
        }

        public static string String53 {
            get {
                return ResourceManager.GetString("String53", resourceCulture);
            }
        }

        public static string String530 {
            get {
                return ResourceManager.GetString("String530", resourceCulture);
            }
        }

        public static string String531 {
            get {
                return ResourceManager.GetString("String531", resourceCulture);
            }
        }

        public static string String532 {
            get {
                return ResourceManager.GetString("String532", resourceCulture);
            }
        }

        public static string String533 {
            get {
                return ResourceManager.GetString("String533", resourceCulture);
            }
        }

        public static string String534 {
            get {
                return ResourceManager.GetString("String534", resourceCulture);
            }
        }

        public static string String535 {
            get {
                return ResourceManager.GetString("String535", resourceCulture);
            }
        }

        public static string String536 {
            get {
                return ResourceManager.GetString("String536", resourceCulture);
            }
        }

        public static string String537 {
            get {
                return ResourceManager.GetString("String537", resourceCulture);
            }
        }

        public static string String538 {
            get {
                return ResourceManager.GetString("String538", resourceCulture);
            }
        }

        public static string String539 {
            get {
                return ResourceManager.GetString("String539", resourceCulture);
            }
        }

        public static string String54 {
            get {
                return ResourceManager.GetString("String54", resourceCulture);
            }
        }

        public static string String540 {
            get {
                return ResourceManager.GetString("String540", resourceCulture);
            }
        }

        public static string String541 {
            get {
                return ResourceManager.GetString("String541", resourceCulture);
            }
        }

        public static string String542 {
            get {
                return ResourceManager.GetString("String542", resourceCulture);
            }
        }

        public static string String543 {
            get {
                return ResourceManager.GetString("String543", resourceCulture);
            }
        }

        public static string String544 {
            get {
                return ResourceManager.GetString("String544", resourceCulture);
            }
        }

        public static string String545 {
            get {
                return ResourceManager.GetString("String545", resourceCulture);
            }
        }

        public static string String546 {
            get {
                return ResourceManager.GetString("String546", resourceCulture);
            }
        }

        public static string String547 {
            get {
                return ResourceManager.GetString("String547", resourceCulture);
            }
        }

        public static string String548 {
            get {
                return ResourceManager.GetString("String548", resourceCulture);
            }
        }

        public static string String549 {
            get {
                return ResourceManager.GetString("String549", resourceCulture);
            }
        }

        public static string String55 {
            get {
                return ResourceManager.GetString("String55", resourceCulture);
            }
        }

        public static string String550 {
            get {
                return ResourceManager.GetString("String550", resourceCulture);
            }
        }

        public static string String551 {
            get {
                return ResourceManager.GetString("String551", resourceCulture);
            }
        }

        public static string String552 {
            get {
                return ResourceManager.GetString("String552", resourceCulture);
            }
        }

        public static string String553 {
            get {
                return ResourceManager.GetString("String553", resourceCulture);
            }
        }

        public static string String554 {
            get {
                return ResourceManager.GetString("String554", resourceCulture);
            }
        }

        public static string String555 {
            get {
                return ResourceManager.GetString("String555", resourceCulture);
            }
        }

        public static string String556 {
            get {
                return ResourceManager.GetString("String556", resourceCulture);
            }
        }

        public static string String557 {
            get {
                return ResourceManager.GetString("String557", resourceCulture);
            }
        }

        public static string String559 {
            get {
                return ResourceManager.GetString("String559", resourceCulture);
            }
        }

        public static string String56 {
            get {
                return ResourceManager.GetString("String56", resourceCulture);
            }
        }

        public static string String560 {
            get {
                return ResourceManager.GetString("String560", resourceCulture);
            }
        }

        public static string String561 {
            get {
                return ResourceManager.GetString("String561", resourceCulture);
            }
        }

        public static string String562 {
            get {
                return ResourceManager.GetString("String562", resourceCulture);
            }
        }

        public static string String563 {
            get {
                return ResourceManager.GetString("String563", resourceCulture);
            }
        }

        public static string String564 {
            get {
                return ResourceManager.GetString("String564", resourceCulture);
            }
        }

        public static string String565 {
            get {
                return ResourceManager.GetString("String565", resourceCulture);
            }
        }

        public static string String566 {
            get {
                return ResourceManager.GetString("String566", resourceCulture);
            }
        }

        public static string String567 {
            get {
                return ResourceManager.GetString("String567", resourceCulture);
            }
        }

        public static string String568 {
            get {
                return ResourceManager.GetString("String568", resourceCulture);
            }
        }

        public static string String569 {
            get {
                return ResourceManager.GetString("String569", resourceCulture);
            }
        }

        public static string String57 {
            get {
                return ResourceManager.GetString("String57", resourceCulture);
            }
        }

        public static string String570 {
            get {
                return ResourceManager.GetString("String570", resourceCulture);
            }
        }

        public static string String571 {
            get {
                return ResourceManager.GetString("String571", resourceCulture);
            }
        }

        public static string String572 {
            get {
                return ResourceManager.GetString("String572", resourceCulture);
            }
        }

        public static string String573 {
            get {
                return ResourceManager.GetString("String573", resourceCulture);
            }
        }

        public static string String574 {
            get {
                return ResourceManager.GetString("String574", resourceCulture);
            }
        }

        public static string String575 {
            get {
                return ResourceManager.GetString("String575", resourceCulture);
            }
        }

        public static string String576 {
            get {
                return ResourceManager.GetString("String576", resourceCulture);
            }
        }

        public static string String577 {
            get {
                return ResourceManager.GetString("String577", resourceCulture);
            }
        }

        public static string String578 {
            get {
                return ResourceManager.GetString("String578", resourceCulture);
            }
        }

        public static string String579 {
            get {
                return ResourceManager.GetString("String579", resourceCulture);
            }
        }

        public static string String58 {
            get {
                return ResourceManager.GetString("String58", resourceCulture);
            }
        }

        public static string String580 {
            get {
                return ResourceManager.GetString("String580", resourceCulture);
            }
        }

        public static string String581 {
            get {
                return ResourceManager.GetString("String581", resourceCulture);
            }
        }

        public static string String582 {
            get {
                return ResourceManager.GetString("String582", resourceCulture);
            }
        }

        public static string String583 {
            get {
                return ResourceManager.GetString("String583", resourceCulture);
            }
        }

        public static string String584 {
            get {
                return ResourceManager.GetString("String584", resourceCulture);
            }
        }

        public static string String585 {
            get {
                return ResourceManager.GetString("String585", resourceCulture);
            }
        }

        public static string String586 {
            get {
                return ResourceManager.GetString("String586", resourceCulture);
            }
        }

        public static string String587 {
            get {
                return ResourceManager.GetString("String587", resourceCulture);
            }
        }

        public static string String588 {
            get {
                return ResourceManager.GetString("String588", resourceCulture);
            }
        }

        public static string String589 {
            get {
                return ResourceManager.GetString("String589", resourceCulture);
            }
        }

        public static string String59 {
            get {
                return ResourceManager.GetString("String59", resourceCulture);
            }
        }

        public static string String590 {
            get {
                return ResourceManager.GetString("String590", resourceCulture);
            }
        }

        public static string String591 {
            get {
                return ResourceManager.GetString("String591", resourceCulture);
            }
        }

        public static string String592 {
            get {
                return ResourceManager.GetString("String592", resourceCulture);
            }
        }

        public static string String593 {
            get {
                return ResourceManager.GetString("String593", resourceCulture);
            }
        }

        public static string String594 {
            get {
                return ResourceManager.GetString("String594", resourceCulture);
            }
        }

        public static string String595 {
            get {
                return ResourceManager.GetString("String595", resourceCulture);
            }
        }

        public static string String596 {
            get {
                return ResourceManager.GetString("String596", resourceCulture);
            }
        }

        public static string String597 {
            get {
                return ResourceManager.GetString("String597", resourceCulture);
            }
        }

        public static string String598 {
            get {
                return ResourceManager.GetString("String598", resourceCulture);
            }
        }

        public static string String599 {
            get {
                return ResourceManager.GetString("String599", resourceCulture);
            }
        }

        public static string String6 {
            get {
                return ResourceManager.GetString("String6", resourceCulture);
            }
        }

        public static string String60 {
            get {
                return ResourceManager.GetString("String60", resourceCulture);
            }
        }

        public static string String600 {
            get {
                return ResourceManager.GetString("String600", resourceCulture);
            }
        }

        public static string String601 {
            get {
                return ResourceManager.GetString("String601", resourceCulture);
            }
        }

        public static string String602 {
            get {
                return ResourceManager.GetString("String602", resourceCulture);
            }
        }

        public static string String603 {
            get {
                return ResourceManager.GetString("String603", resourceCulture);
            }
        }

        public static string String604 {
            get {
                return ResourceManager.GetString("String604", resourceCulture);
            }
        }

        public static string String605 {
            get {
                return ResourceManager.GetString("String605", resourceCulture);
            }
        }

        public static string String606 {
            get {
                return ResourceManager.GetString("String606", resourceCulture);
            }
        }

        public static string String607 {
            get {
                return ResourceManager.GetString("String607", resourceCulture);
            }
        }

        public static string String608 {
            get {
                return ResourceManager.GetString("String608", resourceCulture);
            }
        }

        public static string String609 {
            get {
                return ResourceManager.GetString("String609", resourceCulture);
            }
        }

        public static string String61 {
            get {
                return ResourceManager.GetString("String61", resourceCulture);
            }
        }

        public static string String610 {
            get {
                return ResourceManager.GetString("String610", resourceCulture);
            }
        }

        public static string String611 {
            get {
                return ResourceManager.GetString("String611", resourceCulture);
            }
        }

        public static string String612 {
            get {
                return ResourceManager.GetString("String612", resourceCulture);
            }
        }

        public static string String613 {
            get {
                return ResourceManager.GetString("String613", resourceCulture);
            }
        }

        public static string String614 {
            get {
                return ResourceManager.GetString("String614", resourceCulture);
            }
        }

        public static string String615 {
            get {
                return ResourceManager.GetString("String615", resourceCulture);
            }
        }

        public static string String616 {
            get {
                return ResourceManager.GetString("String616", resourceCulture);
            }
        }

        public static string String617 {
            get {
                return ResourceManager.GetString("String617", resourceCulture);
            }
        }

        public static string String618 {
            get {
                return ResourceManager.GetString("String618", resourceCulture);
            }
        }

        public static string String619 {
            get {
                return ResourceManager.GetString("String619", resourceCulture);
            }
        }

        public static string String62 {
            get {
                return ResourceManager.GetString("String62", resourceCulture);
            }
        }

        public static string String620 {
            get {
                return ResourceManager.GetString("String620", resourceCulture);
            }
        }

        public static string String623 {
            get {
                return ResourceManager.GetString("String623", resourceCulture);
            }
        }

        public static string String624 {
            get {
                return ResourceManager.GetString("String624", resourceCulture);
            }
        }

        public static string String625 {
            get {
                return ResourceManager.GetString("String625", resourceCulture);
            }
        }

        public static string String626 {
            get {
                return ResourceManager.GetString("String626", resourceCulture);
            }
        }

        public static string String627 {
            get {
                return ResourceManager.GetString("String627", resourceCulture);
            }
        }

        public static string String628 {
            get {
                return ResourceManager.GetString("String628", resourceCulture);
            }
        }

        public static string String629 {
            get {
                return ResourceManager.GetString("String629", resourceCulture);
            }
        }

        public static string String63 {
            get {
                return ResourceManager.GetString("String63", resourceCulture);
            }
        }

        public static string String630 {
            get {
                return ResourceManager.GetString("String630", resourceCulture);
            }
        }

        public static string String631 {
            get {
                return ResourceManager.GetString("String631", resourceCulture);
            }
        }

        public static string String632 {
            get {
                return ResourceManager.GetString("String632", resourceCulture);
            }
        }

        public static string String633 {
            get {
                return ResourceManager.GetString("String633", resourceCulture);
            }
        }

        public static string String634 {
            get {
                return ResourceManager.GetString("String634", resourceCulture);
            }
        }

        public static string String635 {
            get {
                return ResourceManager.GetString("String635", resourceCulture);
            }
        }

        public static string String636 {
            get {
                return ResourceManager.GetString("String636", resourceCulture);
            }
        }

        public static string String637 {
            get {
                return ResourceManager.GetString("String637", resourceCulture);
            }
        }

        public static string String638 {
            get {
                return ResourceManager.GetString("String638", resourceCulture);
            }
        }

        public static string String639 {
            get {
                return ResourceManager.GetString("String639", resourceCulture);
            }
        }

        public static string String64 {
            get {
                return ResourceManager.GetString("String64", resourceCulture);
            }
        }

        public static string String640 {
            get {
                return ResourceManager.GetString("String640", resourceCulture);
            }
        }

        public static string String641 {
            get {
                return ResourceManager.GetString("String641", resourceCulture);
            }
        }

        public static string String642 {
            get {
                return ResourceManager.GetString("String642", resourceCulture);
            }
        }

        public static string String643 {
            get {
                return ResourceManager.GetString("String643", resourceCulture);
            }
        }

        public static string String644 {
            get {
                return ResourceManager.GetString("String644", resourceCulture);
            }
        }

        public static string String645 {
            get {
                return ResourceManager.GetString("String645", resourceCulture);
            }
        }

        public static string String646 {
            get {
                return ResourceManager.GetString("String646", resourceCulture);
            }
        }

        public static string String647 {
            get {
                return ResourceManager.GetString("String647", resourceCulture);
            }
        }

        public static string String648 {
            get {
                return ResourceManager.GetString("String648", resourceCulture);
            }
        }

        public static string String649 {
            get {
                return ResourceManager.GetString("String649", resourceCulture);
            }
        }

        public static string String65 {
            get {
                return ResourceManager.GetString("String65", resourceCulture);
            }
        }

        public static string String650 {
            get {
                return ResourceManager.GetString("String650", resourceCulture);
            }
        }

        public static string String651 {
            get {
                return ResourceManager.GetString("String651", resourceCulture);
            }
        }

        public static string String652 {
            get {
                return ResourceManager.GetString("String652", resourceCulture);
            }
        }

        public static string String653 {
            get {
                return ResourceManager.GetString("String653", resourceCulture);
            }
        }

        public static string String654 {
            get {
                return ResourceManager.GetString("String654", resourceCulture);
            }
        }

        public static string String655 {
            get {
                return ResourceManager.GetString("String655", resourceCulture);
            }
        }

        public static string String656 {
            get {
                return ResourceManager.GetString("String656", resourceCulture);
            }
        }

        public static string String657 {
            get {
                return ResourceManager.GetString("String657", resourceCulture);
            }
        }

        public static string String658 {
            get {
                return ResourceManager.GetString("String658", resourceCulture);
            }
        }

        public static string String66 {
            get {
                return ResourceManager.GetString("String66", resourceCulture);
            }
        }

        public static string String660 {
            get {
                return ResourceManager.GetString("String660", resourceCulture);
            }
        }

        public static string String661 {
            get {
                return ResourceManager.GetString("String661", resourceCulture);
            }
        }

        public static string String662 {
            get {
                return ResourceManager.GetString("String662", resourceCulture);
            }
        }

        public static string String663 {
            get {
                return ResourceManager.GetString("String663", resourceCulture);
            }
        }

        public static string String665 {
            get {
                return ResourceManager.GetString("String665", resourceCulture);
            }
        }

        public static string String666 {
            get {
                return ResourceManager.GetString("String666", resourceCulture);
            }
        }

        public static string String667 {
            get {
                return ResourceManager.GetString("String667", resourceCulture);
            }
        }

        public static string String668 {
            get {
                return ResourceManager.GetString("String668", resourceCulture);
            }
        }

        public static string String669 {
            get {
                return ResourceManager.GetString("String669", resourceCulture);
            }
        }

        public static string String67 {
            get {
                return ResourceManager.GetString("String67", resourceCulture);
            }
        }

        public static string String670 {
            get {
                return ResourceManager.GetString("String670", resourceCulture);
            }
        }

        public static string String671 {
            get {
                return ResourceManager.GetString("String671", resourceCulture);
            }
        }

        public static string String672 {
            get {
                return ResourceManager.GetString("String672", resourceCulture);
            }
        }

        public static string String673 {
            get {
                return ResourceManager.GetString("String673", resourceCulture);
            }
        }

        public static string String674 {
            get {
                return ResourceManager.GetString("String674", resourceCulture);
            }
        }

        public static string String675 {
            get {
                return ResourceManager.GetString("String675", resourceCulture);
            }
        }

        public static string String676 {
            get {
                return ResourceManager.GetString("String676", resourceCulture);
            }
        }

        public static string String68 {
            get {
                return ResourceManager.GetString("String68", resourceCulture);
            }
        }

        public static string String69 {
            get {
                return ResourceManager.GetString("String69", resourceCulture);
            }
        }

        public static string String7 {
            get {
                return ResourceManager.GetString("String7", resourceCulture);
            }
        }

        public static string String70 {
            get {
                return ResourceManager.GetString("String70", resourceCulture);
            }
        }

        public static string String71 {
            get {
                return ResourceManager.GetString("String71", resourceCulture);
            }
        }

        public static string String72 {
            get {
                return ResourceManager.GetString("String72", resourceCulture);
            }
        }

        public static string String73 {
            get {
                return ResourceManager.GetString("String73", resourceCulture);
            }
        }

        public static string String74 {
            get {
                return ResourceManager.GetString("String74", resourceCulture);
            }
        }

        public static string String75 {
            get {
                return ResourceManager.GetString("String75", resourceCulture);
            }
        }

        public static string String76 {
            get {
                return ResourceManager.GetString("String76", resourceCulture);
            }
        }

        public static string String77 {
            get {
                return ResourceManager.GetString("String77", resourceCulture);
            }
        }

        public static string String78 {
            get {
                return ResourceManager.GetString("String78", resourceCulture);
            }
        }

        public static string String79 {
            get {
                return ResourceManager.GetString("String79", resourceCulture);
            }
        }

        public static string String8 {
            get {
                return ResourceManager.GetString("String8", resourceCulture);
            }
        }

        public static string String80 {
            get {
                return ResourceManager.GetString("String80", resourceCulture);
            }
        }

        public static string String81 {
            get {
                return ResourceManager.GetString("String81", resourceCulture);
            }
        }

        public static string String82 {
            get {
                return ResourceManager.GetString("String82", resourceCulture);
            }
        }

        public static string String83 {
            get {
                return ResourceManager.GetString("String83", resourceCulture);
            }
        }

        public static string String84 {
            get {
                return ResourceManager.GetString("String84", resourceCulture);
            }
        }

        public static string String85 {
            get {
                return ResourceManager.GetString("String85", resourceCulture);
            }
        }

        public static string String86 {
            get {
                return ResourceManager.GetString("String86", resourceCulture);
            }
        }

        public static string String87 {
            get {
                return ResourceManager.GetString("String87", resourceCulture);
            }
        }

        public static string String88 {
            get {
                return ResourceManager.GetString("String88", resourceCulture);
            }
        }

        public static string String89 {
            get {
                return ResourceManager.GetString("String89", resourceCulture);
            }
        }

        public static string String9 {
            get {
                return ResourceManager.GetString("String9", resourceCulture);
            }
        }

        public static string String90 {
            get {
                return ResourceManager.GetString("String90", resourceCulture);
            }
        }

        public static string String91 {
            get {
                return ResourceManager.GetString("String91", resourceCulture);
            }
        }

        public static string String92 {
            get {
                return ResourceManager.GetString("String92", resourceCulture);
            }
        }

        public static string String93 {
            get {
                return ResourceManager.GetString("String93", resourceCulture);
            }
        }

        public static string String94 {
            get {
                return ResourceManager.GetString("String94", resourceCulture);
            }
        }

        public static string String95 {
            get {
                return ResourceManager.GetString("String95", resourceCulture);
            }
        }

        public static string String96 {
            get {
                return ResourceManager.GetString("String96", resourceCulture);
            }
        }

        public static string String97 {
            get {
                return ResourceManager.GetString("String97", resourceCulture);
            }
        }

        public static string String98 {
            get {
                return ResourceManager.GetString("String98", resourceCulture);
            }
        }
    }
}
