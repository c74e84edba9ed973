-- Schéma de la base de travail QualiPMSI SSR (voir DataAccess.createTables)
-- Les dates sont des entiers AAAAMMJJ (0 : pas de date), l'import est un timestamp Unix.
create table Option (Cle text primary key, Valeur text not null default '');
insert into Option (Cle, Valeur) values ('Tarif', 'GMT_DAF');
insert into Option (Cle, Valeur) values ('Filtre', '');
create table Filtre (Nom text primary key, Import text not null default '', FINESS text not null default '', Sexe integer not null default 0, DatePresent1 integer not null default 0, DatePresent2 integer not null default 0, DateEntree1 integer not null default 0, DateEntree2 integer not null default 0, DateSortie1 integer not null default 0, DateSortie2 integer not null default 0);
create table Import (Timestamp integer not null, Fichier text not null default '', Taille integer not null default 0);
create table ImportRHS (Import integer not null, RHS_ID integer not null, primary key (Import, RHS_ID));
create table Sejour (FINESS integer not null, Numero integer not null, NumAdmin integer not null default 0, GME text not null default '', GMT integer not null default 0, DateDebut integer not null default 0, DateFin integer not null default 0, DateNaissance integer not null default 0, Sexe integer not null default 0, CodePostal integer not null default 0, TypeHospi integer not null default 0, DateInterChir integer not null default 0, ProjetTherapeutique integer not null default 0, Tarif real not null default 0, primary key (FINESS, Numero));
create table RHS (ID integer primary key, FINESS integer not null, NumSejour integer not null, Semaine integer not null, Annee integer not null, GME text not null default '', GMT integer not null default 0, CodeRetour integer not null default 0, DateEntree integer not null default 0, ModeEntree text not null default '', Provenance text not null default '', DateSortie integer not null default 0, ModeSortie text not null default '', Destination text not null default '', Presences text not null default '0000000', NbJourPresent integer not null default 0, UM text not null default '', Autorisation text not null default '', FPP text not null default '', MMP text not null default '', AE text not null default '', Dependances text not null default '000000', LISP integer not null default 0);
create index RHS_Sejour on RHS (FINESS, NumSejour);
create table Diagnostic (RHS_ID integer not null, Code text not null);
create index Diagnostic_RHS on Diagnostic (RHS_ID);
create table ActeCSARR (RHS_ID integer not null, Code text not null, Appareillage text not null default '', ModulateurLieu text not null default '', ModulateurPatient1 text not null default '', ModulateurPatient2 text not null default '', Intervenant integer not null default 0, NbRealisation integer not null default 0, DateRealisation integer not null default 0, NbPatient integer not null default 0, NbIntervenant integer not null default 0, ExtDoc text not null default '');
create index ActeCSARR_RHS on ActeCSARR (RHS_ID);
create table ActeCCAM (RHS_ID integer not null, Code text not null, Activite integer not null default 0, Phase integer not null default 0, DateRealisation integer not null default 0, NbRealisation integer not null default 0, ExtDoc text not null default ' ');
create index ActeCCAM_RHS on ActeCCAM (RHS_ID);
